/*
 * Holds a nullable start time as a process-start submission payload.
 */
namespace Lanvirex.Application.Pda.Prd
{
	public class ProcessStartSubmitData
	{
		public DateTime? StartTime { get; set; }
	}
}

namespace Lanvirex.Application;

public class ApsIndexInsertScheduleInput
{
    public long MiId { get; set; }
    public int InsertDate { get; set; }
    public long LineId { get; set; }
}

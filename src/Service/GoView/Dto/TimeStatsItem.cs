/*
 * Pairs a name with a decimal value as one statistics entry.
 */
namespace Lanvirex.Application.Service.GoView.Dto
{
    public class TimeStatsItem 
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
}

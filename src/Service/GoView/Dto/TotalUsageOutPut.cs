/*
 * Wraps a single decimal total usage figure for output.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Service.GoView.Dto
{
    public class TotalUsageOutPut 
    {
        public decimal TotalUsage { get; set; }
    }
}

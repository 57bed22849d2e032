/*
 * Holds an array of dimension names and a list of string-keyed dictionaries as source data.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Service.GoView.Dto
{
    public class WeeklyStatsOutPut
    {
        public string[] Dimensions { get; set; }
        public List<Dictionary<string, object>> Source { get; set; }
    }
}

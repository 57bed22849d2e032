/*
 * Carries chart data as names in Dimensions and string-keyed dictionaries in Source, plus two
 * decimal stock totals.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Service.GoView.Dto
{
    public class DistributionOfNetWineStockOutPut 
    {
        public string[] Dimensions { get; set; }
        public List<Dictionary<string,object>> Source { get; set; }

        /// <summary>勾调库区（KQ001）存量</summary>
        public decimal Networld { get; set; }

        /// <summary>包装库区（KQ002）存量</summary>
        public decimal NetTank { get; set; }


    }
}

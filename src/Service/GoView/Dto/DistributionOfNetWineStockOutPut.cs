using Newtonsoft.Json;

namespace Lanvirex.Application.Service.GoView.Dto
{
    /// <summary>
    /// Shape for a dataset-style chart: column names plus one dictionary per row.
    /// </summary>
    public class DistributionOfNetWineStockOutPut 
    {
        public string[] Dimensions { get; set; }
        public List<Dictionary<string,object>> Source { get; set; }


    }
}

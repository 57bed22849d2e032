/*
 * Holds a title and a dataset given as rows of string lists.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Service.GoView.Dto
{
    public class DistributionOfNetWineStockCanOutput 
    {
        public string Title { get; set; }
        public List<List<string>> Dataset { get; set; } 
    }
}

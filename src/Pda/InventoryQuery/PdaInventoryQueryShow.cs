/*
 * Display state of an inventory query: the current search cells, the paging of the result list,
 * and the result rows already formatted as display cells.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.InventoryQuery
{
    public class PdaInventoryQueryShow : PdaShow
    {
        /// <summary>
        /// 来源单据表头
        /// </summary>
        public ExtensionObject SourceCells = new();

        /// <summary>
        /// 来源单据分页
        /// </summary>
        public PdaApiPagination SourcePage = new();

        /// <summary>
        /// 来源单据数据
        /// </summary>
        public List<PdaApiVanCell> Sources = [];
    }
}

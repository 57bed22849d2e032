/*
 * Per-transaction inventory query state: the condition values, the paging record and the current
 * page of rows. PdaInventoryQueryModel fills it and copies it to the display. It always reports
 * itself empty.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.InventoryQuery;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 库存查询的数据: 查询条件, 分页和当前页的库存行
/// </summary>
public class PdaInventoryQueryData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    public PdaShow DataShow { get; set; } = new PdaInventoryQueryShow();

    /// <summary>查询没有要继续的数据</summary>
    public bool IsEmptyData() => true;

    public ExtensionObject SourceCells = new();
    public PdaApiPagination SourcePage = new();
    public List<Dictionary<string, object>> Sources = new();
}

/*
 * Serves the dispatch list for raw-material barcode binding. It reuses the inspect-pass dispatch
 * query and then enriches the rows of the returned page.
 */
namespace Lanvirex.Application;

/// <summary>
/// 原材料条码绑定：可选工单列表。
/// </summary>
public partial class PrdBindMaterialBarcodeService
{
    /// <summary>
    /// 可选工单列表：与工序汇报台相同的查询，另带出工序是否需绑原材料条码，并以最近的开工记录补设备、人员与开工时间。
    /// </summary>
    [HttpPost("queryDispatchList")]
    public async Task<SqlSugarPagedList<PrdBindMaterialBarcodeDispatchInfo>> QueryDispatchList(PrdOperReportDeskQueryDispatchListInput input)
    {
        // Paging comes from the base query, so enrichment only touches the current page's items.
        var page = await new PrdInspectPassService(_serviceProvider, _userManager).QueryDispatchList(input);
        var items = page.Items.Select(u => u.Adapt<PrdBindMaterialBarcodeDispatchInfo>()).ToList();
        // Distinct entry ids allow a single entry lookup for the whole page.
        var entryIds = items.Select(u => u.MiEntryId).Distinct().ToList();
        var entries = await _miRep.Change<PrdMiEntry>().GetListAsync(u => entryIds.Contains(u.EntryId));
        foreach (var item in items)
            item.IsBindRawMaterialBarcode = entries.FirstOrDefault(u => u.EntryId == item.MiEntryId)?.IsBindRawMaterialBarcode;
        await FillDispatchOtherInfoWithStartWork(items);
        // Paging fields are copied unchanged, because only the item type differs from the base
        // page.
        return new SqlSugarPagedList<PrdBindMaterialBarcodeDispatchInfo>
        {
            Page = page.Page,
            PageSize = page.PageSize,
            Total = page.Total,
            TotalPages = page.TotalPages,
            HasPrevPage = page.HasPrevPage,
            HasNextPage = page.HasNextPage,
            Items = items
        };
    }
}

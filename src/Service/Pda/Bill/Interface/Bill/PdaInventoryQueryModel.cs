/*
 * Base inventory query screen. A lookup choice copies columns of the chosen record into
 * SourceCells. A search resets to page 1, and a page change sets the page; both then call
 * SourceSearch. RefreshShow copies the conditions, paging and formatted rows to the display. The
 * base SourceSearch does nothing, so rows appear only when a subclass overrides it.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.InventoryQuery;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 库存查询模型基类: 选择条件(sources.X), 搜索(sourceSearch), 翻页(sourcePageSearch); 子类给出搜索和行的显示
/// </summary>
public abstract class PdaInventoryQueryModel : PdaModelBillBase<PdaInventoryQueryShow, PdaInventoryQueryData>
{
    public PdaInventoryQueryModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Subclasses share this key unless they override it, and it is also passed to inventory lookup
    /// models.
    /// </summary>
    public override string Key => nameof(PdaInventoryQueryModel);

    /// <summary>
    /// Default page size, applied when the data is initialised.
    /// </summary>
    protected virtual int PageSize => 20;

    /// <summary>
    /// Only the paging is reset; conditions and rows are not touched.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        var data = (PdaInventoryQueryData)pdaData;
        data.SourcePage.Page = 1;
        data.SourcePage.PageSize = PageSize;
        data.SourcePage.Total = 0;
    }

    /// <summary>按条件查询一页库存, 写入 Sources 和 SourcePage.Total</summary>
    protected virtual Task SourceSearch(long tranId, string valueKey) => Task.CompletedTask;

    /// <summary>一行库存的显示</summary>
    protected virtual PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source) => new()
    {
        Id = $"{source.GetValueOrDefault("Id")}",
        Title = $"[{source.GetValueOrDefault("MaterialNumber")}]{source.GetValueOrDefault("MaterialName")}",
        Value = $"{source.GetValueOrDefault("Qty")}",
    };

    public override void RefreshShow(long tranId)
    {
        var data = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        // The conditions and paging are copied, so the display does not share these objects with
        // the data.
        show.SourceCells = data.SourceCells.Adapt<ExtensionObject>();
        show.SourcePage = data.SourcePage.Adapt<PdaApiPagination>();
        // Each row is copied into a case-insensitive dictionary, so GetSourceRefreshShow finds Id
        // and id alike.
        show.Sources = data.Sources.Select(r => GetSourceRefreshShow(new Dictionary<string, object>(r, StringComparer.OrdinalIgnoreCase))).ToList();
    }

    private (PdaColumn, IPdaBasicLookupModel) SourceLookup(string lookupKey)
    {
        // Must find a lookup column of an IPdaInventorySchema whose LookupDataKey equals the key.
        // Any other schema or key throws.
        var column = (BillSchema as IPdaInventorySchema)?.SourceCells.FirstOrDefault(r => r.Type == "lookup" && r.Lookup?.LookupDataKey == lookupKey)
                     ?? throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]", lookupKey]);
        var lookupModel = PdaCacheService.GetPdaBasicModel(column.Lookup.LookupKey);
        // An inventory lookup model is told which query model is calling it.
        if (lookupModel is IPdaInventoryQueryBasicLookupModel inventoryLookup) inventoryLookup.ModelKey = Key;
        return (column, lookupModel as IPdaBasicLookupModel ?? throw Oops.Bah("Lookup[" + lookupKey + "]不是基础资料类型"));
    }

    public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
    {
        var (_, lookupModel) = SourceLookup(lookupKey);
        return Task.FromResult(lookupModel.GetLookupOutput(tranId, lookupModel.QueryBasicData(tranId, lookupValue)));
    }

    public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        var data = GetPdaData(tranId);
        switch (lookupKey.Split(".")[0])
        {
            case "sources":
                var (column, lookupModel) = SourceLookup(lookupKey);
                DataTable table = lookupModel.GetBasicData(tranId, valueKey);
                // Only the first returned row is used, and DBNull values are stored as null.
                if (table.Rows.Count == 0) throw Oops.Bah(L.Text["没有找到[{0}]", valueKey]);
                foreach (var mapping in column.Lookup.LookupMappings)
                    data.SourceCells[mapping.DestFieldName] = table.Rows[0][mapping.SourceFieldName] is var v && v is DBNull ? null : v;
                break;
            case "sourceSearch":
                // A new search starts at page 1, and valueKey is passed through unchanged.
                data.SourcePage.Page = 1;
                await SourceSearch(tranId, valueKey);
                break;
            case "sourcePageSearch":
                // valueKey is the page number, such as 3, and SourceSearch also receives it.
                data.SourcePage.Page = Convert.ToInt32(valueKey);
                await SourceSearch(tranId, valueKey);
                break;
            default:
                throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]", lookupKey]);
        }

        // Unknown prefixes throw before this refresh.
        RefreshShow(tranId);
    }
}

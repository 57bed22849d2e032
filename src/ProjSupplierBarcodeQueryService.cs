/*
 * Serves supplier delivery barcodes as query rows, built from delivery entries joined to barcode,
 * supplier, material and label data. Query builds the joined and projected query and takes a
 * filter callback, so PageAsync and GetReportData share one join and column mapping but add their
 * own conditions. ExportByQuery reuses PageAsync and turns its items into an Excel file.
 * GetReportDataColAlias and GetReportData feed report output: the alias keys match the property
 * names that GetReportData projects.
 */
namespace Lanvirex.Application;

/// <summary>
/// 供应商到货通知单条码查询服务 🧩
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjSupplierBarcodeQuery", Order = 100)]
public class ProjSupplierBarcodeQueryService : IDynamicApiController, ITransient, IReportData
{
    /// <summary>
    /// 仓储
    /// </summary>
    public SqlSugarRepository<ProjDeliveryEntry> Rep { get; }

    /// <summary>
    /// Kept so GetReportDataColAlias can resolve IMemoryCache when it is called, rather than taking
    /// it in the constructor.
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }

    public ProjSupplierBarcodeQueryService(IServiceProvider serviceProvider, SqlSugarRepository<ProjDeliveryEntry> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    /// <summary>
    /// 分页查询供应商到货通知单条码
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<ProjSupplierBarcodeQueryOutput>> PageAsync(ProjSupplierBarcodeQueryInput input)
    {
        // Rows only pass when their label row has a non-empty DeliveryNo, so entries with no
        // matching label are dropped here. IsComfirmed has three states: true keeps confirmed
        // entries, false keeps entries that are false or null, and null applies no confirmation
        // filter. Text filters use Contains as substring matches and are skipped when empty.
        var exp = await Query(q => q
             .Where((t, t1, t2, t3, t4) => t4.DeliveryNo != null && t4.DeliveryNo != "")
             .WhereIF(input.IsComfirmed == true, (t, t1, t2, t3) => t.IsCompleteConfirm == true)
             .WhereIF(input.IsComfirmed == false, (t, t1, t2, t3) => t.IsCompleteConfirm == false || t.IsCompleteConfirm == null)
             .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t, t1, t2, t3) => t2.Number.Contains(input.SupplierNumber))
             .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t, t1, t2, t3) => t2.Name.Contains(input.SupplierName))
             .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t, t1, t2, t3) => t3.Number.Contains(input.MaterialNumber))
             .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t, t1, t2, t3) => t3.Name.Contains(input.MaterialName))
             .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t, t1, t2, t3) => t1.BatchNo.Contains(input.BatchNo))
             .WhereIF(!string.IsNullOrEmpty(input.Barcode), (t, t1, t2, t3) => t1.Barcode.Contains(input.Barcode))
             .WhereIF(input.BarcodeStatus.HasValue, (t, t1, t2, t3) => t1.Status == input.BarcodeStatus)
             .WhereIF(!string.IsNullOrEmpty(input.SrcBillNo), (t, t1, t2, t3, t4) => t4.SourceBillNo.Contains(input.SrcBillNo))
             .WhereIF(!string.IsNullOrEmpty(input.BoxNo), (t, t1, t2, t3, t4) => t4.ExtStr01.Contains(input.BoxNo)))
             .ToPagedListAsync(input.Page, input.PageSize);
        return exp;
    }

    /// <summary>
    /// Delivery entries joined to their barcode (t1), supplier (t2), material (t3) and label (t4),
    /// filtered by the caller and shaped as output rows. Shared by the page and the report data.
    /// </summary>
    private ISugarQueryable<ProjSupplierBarcodeQueryOutput> Query(
        Func<ISugarQueryable<ProjDeliveryEntry, BdBarcode, BdSupplier, BdMaterial, BarBarcode>, ISugarQueryable<ProjDeliveryEntry, BdBarcode, BdSupplier, BdMaterial, BarBarcode>> filter)
    {
        // The filter runs on the joined five-table query before Select, so conditions can use
        // columns that the output does not carry, such as DeliveryNo. Supplier and material join
        // through the barcode row, so they are null when the entry has no barcode. The label joins
        // on the barcode string, so several label rows with the same barcode give one output row
        // each.
        return filter(Rep.Context.Queryable<ProjDeliveryEntry>(Rep.AsQueryable())
             .LeftJoin<BdBarcode>((t, t1) => t1.Id == t.BarcodeId)
             .LeftJoin<BdSupplier>((t, t1, t2) => t2.Id == t1.SupplierId)
             .LeftJoin<BdMaterial>((t, t1, t2, t3) => t3.Id == t1.MaterialId)
             .LeftJoin<BarBarcode>((t, t1, t2, t3, t4) => t1.Barcode == t4.Barcode))
             .Select((t, t1, t2, t3, t4) => new ProjSupplierBarcodeQueryOutput
             {
                 SupplierNumber = t2.Number,
                 SupplierName = t2.Name,
                 MaterialNumber = t3.Number,
                 MaterialName = t3.Name,
                 BatchNo = t1.BatchNo,
                 Barcode = t1.Barcode,
                 Qty = t1.Qty,
                 SrcBillNo = t4.SourceBillNo,
                 BoxNo = t4.ExtStr01,
                 BarcodeStatus = t1.Status,
                 IsConfirmed = t.IsCompleteConfirm
             });
    }

    /// <summary>
    /// 根据查询条件导出供应商到货通知单条码
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProjSupplierBarcodeQueryInput input)
    {
        // Export keeps every filter from PageAsync but forces page 1 with 50000 rows, so the file
        // holds at most 50000 rows.
        input.Page = 1;
        input.PageSize = 50000;
        var output = await PageAsync(input);
        // Columns come from ProjSupplierBarcodeQueryOutput as ExcelExporter maps it, not from the
        // alias dictionary.
        var bytes = await new ExcelExporter().ExportAsByteArray(output.Items.ToList());
        return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") { FileDownloadName = L.Text["Exd调拨报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")] });
    }

    public IDictionary<string, object> GetReportDataColAlias()
    {
        // The cache key is the runtime type name plus a suffix, so the dictionary is built once.
        // NeverRemove keeps the entry from being evicted under memory pressure. BarcodeStatus and
        // IsConfirmed have no alias and are also left out of GetReportData.
        return ServiceProvider.GetService<IMemoryCache>().GetOrCreate(GetType().Name + "_GetReportDataColAlias", cacheEntry =>
        {
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            return new Dictionary<string, object>
            {
                {"MaterialNumber","物料编码"},
                {"MaterialName","物料名称"},
                {"Qty","数量"},
                {"BatchNo","批号"},
                {"SupplierNumber","供应商编码"},
                {"SupplierName","供应商名称"},
                {"Barcode","条码"},
                {"SrcBillNo","采购订单号"},
                {"BoxNo","箱号"}
            };
        });
    }

    public List<object> GetReportData(StringIdsInput input)
    {
        // long.Parse throws on any id that is not a number. Unlike PageAsync, this path adds no
        // DeliveryNo condition, so entries with no matching label still appear, with null label
        // columns.
        var ids = input.Ids.Select(long.Parse).ToList();
        // Ids are delivery entry ids (EntryId). The query runs synchronously with ToList.
        var f2 = Query(q => q.Where((t, t1, t2, t3, t4) => ids.Contains(t.EntryId))).ToList();
        // Projects to anonymous objects so report columns follow these property names. Members not
        // set in Query's Select keep their default values.
        return f2.Select(p => new
        {
            p.MaterialNumber,
            p.MaterialName,
            p.Qty,
            p.BatchNo,
            p.SupplierNumber,
            p.SupplierName,
            p.Barcode,
            p.SrcBillNo,
            p.BoxNo
        }).Cast<object>().ToList();
    }
}

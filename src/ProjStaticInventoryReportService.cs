/*
 * Serves a stock-count report built from approved count bills. Each count header is joined to its
 * entry lines and to lookup tables for material, warehouse, unit, area, location, counting user,
 * container and owner. PageAsync filters, sorts and pages these rows. ExportByQuery runs PageAsync
 * once with a large page and writes the rows to an Excel workbook. GetReportData repeats the same
 * joins, selects entries by id for printing and flattens each row into an anonymous object.
 * GetReportDataColAlias supplies a memory-cached map from those objects' property names to Chinese
 * column captions.
 */
using Magicodes.ExporterAndImporter.Excel;
using System.Collections.Generic;
using System.Security.Claims;
using Yitter.IdGenerator;

namespace Lanvirex.Application;
/// <summary>
/// Publishes the service as a dynamic API controller in the default business group with ordering
/// value 100.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjStaticInventoryReport", Order = 100)]
public class ProjStaticInventoryReportService : LanvirexBaseService<StkStockCount, ProjStaticInventoryReportInput, ProjStaticInventoryReportOutput>, IDynamicApiController, IReportData, ITransient
{
    /// <summary>
    /// Kept so GetReportDataColAlias can resolve IMemoryCache when it is called, rather than taking
    /// the cache in the constructor.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Code-rule service received through the constructor and exposed to derived classes.
    /// </summary>
    protected SysCodeRuleService SysCodeRuleService { get; }
    /// <summary>
    /// The provider and repository go to the base service, which exposes the repository as Rep;
    /// every query here starts from Rep.AsQueryable() over StkStockCount.
    /// </summary>
    public ProjStaticInventoryReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkStockCount> rep, SysCodeRuleService sysCodeRuleService) : base(serviceProvider, rep)
    {
        // Assigned before the provider, though neither assignment depends on the other.
        SysCodeRuleService = sysCodeRuleService;
        _serviceProvider = serviceProvider;
    }
    /// <summary>
    /// 查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<ProjStaticInventoryReportOutput>> PageAsync(ProjStaticInventoryReportInput input)
    {
        //构建查询
        var pageInfo = await Rep.Context.Queryable<ProjStaticInventoryReportOutput>(Rep.AsQueryable()
            .InnerJoin<StkStockCountEntry>((t1, t2) => t1.Id == t2.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .LeftJoin<BdWarehouse>((t1, t2, t3, t4) => t1.WarehouseId == t4.Id)
            .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t3.UnitId == t5.Id)
            .LeftJoin<BdWhArea>((t1, t2, t3, t4, t5, t6) => t2.WhAreaId == t6.Id)
            .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5, t6, t7) => t2.WhLocId == t7.Id)
            .LeftJoin<SysUser>((t1, t2, t3, t4, t5, t6, t7, t8) => t2.CountUserId == t8.Id)
            .LeftJoin<BdContainer>((t1, t2, t3, t4, t5, t6, t7, t8, t9) => t2.ContainerId == t9.Id)
            .LeftJoin<BdOwner>((t1, t2, t3, t4, t5, t6, t7, t8, t9, t10) => t2.OwnerId == t10.Id)

            .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t1, t2, t3, t4, t5, t6, t7, t8, t9) => t1.BillNo == input.BillNo)
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && !input.MaterialNumber.IsNeedSplit(), (t1, t2, t3, t4, t5, t6, t7, t8, t9) => t3.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && input.MaterialNumber.IsNeedSplit(), (t1, t2, t3, t4, t5, t6, t7, t8) => input.MaterialNumber.SplitStr().Contains(t3.Number))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2, t3, t4, t5, t6, t7, t8, t9) => t3.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.CountUserName), (t1, t2, t3, t4, t5, t6, t7, t8, t9) => t8.RealName.Contains(input.CountUserName))
            .Where((t1, t2) => t1.DocumentStatus == DocumentStatus.已审核
            && t1.StockCountStatus != StockCountStatus.已终止
            && t1.StockCountStatus != StockCountStatus.盘点结束
            && t1.BillType == "JTPD")
            .WhereIF(!string.IsNullOrEmpty(input.WhLocNumber), "t7.Number like @whLocNumber", new { whLocNumber = input.WhLocNumber })
            .WhereIF(!string.IsNullOrEmpty(input.JudgmentType) && input.JudgmentType == ">", (t1, t2, t3, t4, t5, t6, t7, t8, t9) => (t2.AcctQty - t2.CountQty) > 0)
            .WhereIF(!string.IsNullOrEmpty(input.JudgmentType) && input.JudgmentType == ">", (t1, t2, t3, t4, t5, t6, t7, t8, t9) => (t2.AcctQty - t2.CountQty) > 0)
            .WhereIF(!string.IsNullOrEmpty(input.JudgmentType) && input.JudgmentType == "<", (t1, t2, t3, t4, t5, t6, t7, t8, t9) => (t2.AcctQty - t2.CountQty) < 0)
            .WhereIF(!string.IsNullOrEmpty(input.JudgmentType) && input.JudgmentType == "!=", (t1, t2, t3, t4, t5, t6, t7, t8, t9) => (t2.AcctQty - t2.CountQty) != 0)
            .WhereIF(!string.IsNullOrEmpty(input.JudgmentType) && input.JudgmentType == "=", (t1, t2, t3, t4, t5, t6, t7, t8, t9) => (t2.AcctQty - t2.CountQty) == 0)
            .Select((t1, t2, t3, t4, t5, t6, t7, t8, t9, t10) => new ProjStaticInventoryReportOutput
            {
                Id = t1.Id,//--盘点单标识
                EntryId = t2.EntryId,//--行ID
                BillNo = t1.BillNo,//--单据编号
                Name = t1.Name,//--盘点名称
                BillType = t1.BillType,//--单据类型
                StkEsBillNo = t1.EsBillNo,//--外部单据编号
                WorkGroup = t2.WorkGroup,//--班组
                Seq = t2.Seq,//--序号
                BatchNo = t2.BatchNo,//--批次编码 
                MaterialId = t3.Id,//--物料(内码) 
                MaterialNumber = t3.Number,//--物料编码 
                MaterialName = t3.Name,//--物料名称 
                UnitId = t5.Id,//--库存单位（内码） 
                UnitName = t5.Name,//--库存单位名称 
                UnitNumber = t5.Number,//--库存单位编码 
                WarehouseId = t4.Id,//--仓库 
                WarehouseName = t4.Name,//--仓库名称 
                WarehouseNumber = t4.Number,//--仓库编码 
                WhAreaId = t6.Id,//--库区 
                WhAreaName = t6.Name,//--库区名称 
                WhAreaNumber = t6.Number,//--库区编码
                WhAreaEsNumber = t6.EsNumber,//--库区外部编码 
                WhLocId = t7.Id,
                WhLocName = t7.Name,//--库位名称 
                WhLocNumber = t7.Number,//--库位编码
                CountUserName = t8.RealName,//--盘点人 
                ContainerId = t9.Id,//--容器内码
                ContainerNumber = t9.Number,//--容器编码
                OwnerId = t10.Id,//--货主编号 
                OwnerName = t10.Name,//--货主名称 
                OwnerNumber = t10.Number,//--货主编码 
                ProduceDate = t2.ProduceDate,//--生产日期 
                ExpiryDate = t2.ExpiryDate,//--有效期至 
                AcctQty = t2.AcctQty,//--账存数量 
                CountQty = t2.CountQty,//--盘点数量 
                GainQty = t2.GainQty,//--盘盈数量 
                LossQty = t2.LossQty,//--盘亏数量
                IsSystem = t2.IsSystem,//--是否通过系统生成
                EntryMemo = t2.EntryMemo,//--明细备注
                StdPrice = t2.StdPrice,//--标准单价 
                AcctTotalPrice = t2.AcctTotalPrice,//--账存金额
                CountTotalPrice = t2.CountTotalPrice,//--实盘金额
                DiffTotalPrice = t2.DiffTotalPrice, //--差异金额
                CountTime = t2.CountTime,//--盘点日期
                DiffQty = t2.AcctQty - t2.CountQty,//--差异数量
            }))
            .Distinct()
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
        // The header (t1) is inner joined to entries (t2); all other joins are left joins, so a
        // missing lookup leaves its fields null but keeps the row. Only approved bills of type
        // "JTPD" whose count status is neither terminated nor finished are kept. The material
        // number does a substring match, or an exact match against any SplitStr piece when
        // IsNeedSplit is true. The location filter is raw SQL LIKE with the value passed
        // unchanged, so callers must add their own wildcards, e.g. "A01%". JudgmentType tests
        // AcctQty - CountQty: with 10 and 7 the difference is 3, which matches ">" and "!=".
        return pageInfo;
    }
    /// <summary>
    /// Exported as a POST endpoint; it takes the same filter input as the paged query.
    /// </summary>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProjStaticInventoryReportInput input)
    {
        // Forces the first page so that a page number left over from the screen cannot skip rows.
        input.Page = 1;
        // One page of 50000 rows stands in for "all rows"; any matches beyond that count are left
        // out of the file.
        input.PageSize = 50000;
        // Reusing PageAsync means the export applies exactly the same fixed and optional filters
        // and the same sort as the on-screen list.
        var outputData = await PageAsync(input);

        // The Magicodes exporter turns each output item into a worksheet row, with columns driven
        // by the properties of ProjStaticInventoryReportOutput.
        var exporter = new ExcelExporter();
        // The paged items are copied to a list before export; the whole workbook is built in
        // memory as one byte array.
        var outputBytes = await exporter.ExportAsByteArray(outputData.Items.ToList());
        // The file name comes from a localized template, with a 14-digit local timestamp to the
        // second filling the placeholder, so repeated exports get different names.
        var descFileName = L.Text["年终静态盘点报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];
        // The content type marks the bytes as an xlsx workbook, and FileDownloadName makes the
        // response a download under the generated name.
        return await Task.FromResult(new FileContentResult(outputBytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = descFileName
        });
    }
    /// <summary>
    /// 获取打印的数据源
    /// </summary>
    /// <returns></returns>
    public List<object> GetReportData(StringIdsInput input)
    {
        // The ids are materialized once so the count check and the query both use the same list.
        // With an empty list no id filter is added, and rows from every bill are returned.
        var ids = input.Ids.ToList();
        // Same joins and projection as PageAsync, but without its status, bill-type or user
        // filters. Entry ids are compared as strings because the input ids are strings. Distinct
        // runs in the database. ToList then executes the query, so the reshaping below runs in
        // memory.
        return Rep.Context.Queryable<ProjStaticInventoryReportOutput>(Rep.AsQueryable()
            .InnerJoin<StkStockCountEntry>((t1, t2) => t1.Id == t2.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .LeftJoin<BdWarehouse>((t1, t2, t3, t4) => t1.WarehouseId == t4.Id)
            .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t3.UnitId == t5.Id)
            .LeftJoin<BdWhArea>((t1, t2, t3, t4, t5, t6) => t2.WhAreaId == t6.Id)
            .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5, t6, t7) => t2.WhLocId == t7.Id)
            .LeftJoin<SysUser>((t1, t2, t3, t4, t5, t6, t7, t8) => t2.CountUserId == t8.Id)
            .LeftJoin<BdContainer>((t1, t2, t3, t4, t5, t6, t7, t8, t9) => t2.ContainerId == t9.Id)
            .LeftJoin<BdOwner>((t1, t2, t3, t4, t5, t6, t7, t8, t9, t10) => t2.OwnerId == t10.Id)
            .WhereIF(ids.Count > 0, (t1, t2, t3, t4, t5, t6, t7, t8, t9, t10) => ids.Contains(t2.EntryId.ToString()))
            .Select((t1, t2, t3, t4, t5, t6, t7, t8, t9, t10) => new ProjStaticInventoryReportOutput
            {
                Id = t1.Id,//--盘点单标识
                EntryId = t2.EntryId,//--行ID
                BillNo = t1.BillNo,//--单据编号
                Name = t1.Name,//--盘点名称
                BillType = t1.BillType,//--单据类型
                StkEsBillNo = t1.EsBillNo,//--外部单据编号
                WorkGroup = t2.WorkGroup,//--班组
                Seq = t2.Seq,//--序号
                BatchNo = t2.BatchNo,//--批次编码 
                MaterialId = t3.Id,//--物料(内码) 
                MaterialNumber = t3.Number,//--物料编码 
                MaterialName = t3.Name,//--物料名称 
                UnitId = t5.Id,//--库存单位（内码） 
                UnitName = t5.Name,//--库存单位名称 
                UnitNumber = t5.Number,//--库存单位编码 
                WarehouseId = t4.Id,//--仓库 
                WarehouseName = t4.Name,//--仓库名称 
                WarehouseNumber = t4.Number,//--仓库编码 
                WhAreaId = t6.Id,//--库区 
                WhAreaName = t6.Name,//--库区名称 
                WhAreaNumber = t6.Number,//--库区编码
                WhAreaEsNumber = t6.EsNumber,//--库区外部编码 
                WhLocId = t7.Id,
                WhLocName = t7.Name,//--库位名称 
                WhLocNumber = t7.Number,//--库位编码
                CountUserName = t8.RealName,//--盘点人 
                ContainerId = t9.Id,//--容器内码
                ContainerNumber = t9.Number,//--容器编码
                OwnerId = t10.Id,//--货主编号 
                OwnerName = t10.Name,//--货主名称 
                OwnerNumber = t10.Number,//--货主编码 
                ProduceDate = t2.ProduceDate,//--生产日期 
                ExpiryDate = t2.ExpiryDate,//--有效期至 
                AcctQty = t2.AcctQty,//--账存数量 
                CountQty = t2.CountQty,//--盘点数量 
                GainQty = t2.GainQty,//--盘盈数量 
                LossQty = t2.LossQty,//--盘亏数量
                IsSystem = t2.IsSystem,//--是否通过系统生成
                EntryMemo = t2.EntryMemo,//--明细备注
                StdPrice = t2.StdPrice,//--标准单价 
                AcctTotalPrice = t2.AcctTotalPrice,//--账存金额
                CountTotalPrice = t2.CountTotalPrice,//--实盘金额
                DiffTotalPrice = t2.DiffTotalPrice, //--差异金额
                CountTime = t2.CountTime,//--盘点日期
            }))
            .Distinct()
            .ToList().Select(p =>
            {
                // Each row is copied into an anonymous object holding every output field except
                // DiffQty. Its property names are the keys that GetReportDataColAlias captions, so
                // a field renamed here must be renamed there too.
                return new
                {
                    //--来源原始数据
                    p.Id, //--盘点单标识
                    p.EntryId,//--行ID
                    p.BillNo,//--单据编号
                    p.Name,//--盘点名称
                    p.BillType,//--单据类型
                    p.StkEsBillNo,//--外部单据编号
                    p.WorkGroup,//--班组
                    p.Seq,//--序号
                    p.BatchNo,//--批次编码 
                    p.MaterialId,//--物料(内码) 
                    p.MaterialNumber,//--物料编码 
                    p.MaterialName,//--物料名称 
                    p.UnitId,//--库存单位（内码） 
                    p.UnitName,//--库存单位名称 
                    p.UnitNumber,//--库存单位编码 
                    p.WarehouseId,//--仓库 
                    p.WarehouseName,//--仓库名称 
                    p.WarehouseNumber,//--仓库编码 
                    p.WhAreaId,//--库区 
                    p.WhAreaName,//--库区名称 
                    p.WhAreaNumber,//--库区编码
                    p.WhAreaEsNumber,//--库区外部编码 
                    p.WhLocId,
                    p.WhLocName,//--库位名称 
                    p.WhLocNumber,//--库位编码
                    p.CountUserName,//--盘点人名称
                    p.ContainerId,//--容器内码
                    p.ContainerNumber,//--容器编码
                    p.OwnerId,//--货主编号 
                    p.OwnerName,//--货主名称 
                    p.OwnerNumber,//--货主编码 
                    p.ProduceDate,//--生产日期 
                    p.ExpiryDate,//--有效期至 
                    p.AcctQty,//--账存数量 
                    p.CountQty,//--盘点数量 
                    p.GainQty,//--盘盈数量 
                    p.LossQty,//--盘亏数量
                    p.IsSystem,//--是否通过系统生成
                    p.EntryMemo,//--明细备注
                    p.StdPrice,//--标准单价 
                    p.AcctTotalPrice,//--账存金额
                    p.CountTotalPrice,//--实盘金额
                    p.DiffTotalPrice, //--差异金额
                    p.CountTime,//--盘点日期
                };
            }).ToList<object>();
    }
    /// <summary>
    /// Returns the caption map that a report designer can use to label the fields of GetReportData
    /// rows.
    /// </summary>
    public IDictionary<string, object> GetReportDataColAlias()
    {
        // The cache key is the runtime type name plus a suffix, so a derived service gets its own
        // entry. The factory runs only when that key is missing.
        return _serviceProvider.GetService<IMemoryCache>().GetOrCreate(GetType().Name + "_GetReportDataColAlias", cacheEntry =>
        {
            // NeverRemove keeps the entry through memory-pressure compaction, so the dictionary is
            // built once and reused until the cache entry is removed.
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            // One entry for each property of the anonymous rows from GetReportData, keyed by
            // property name, with the Chinese caption as the value.
            return new Dictionary<string, object>
            {
                        { "Id", "库存盘点Id" },
                        { "EntryId", "库存盘点明细Id" },
                        { "BillNo", "盘点单据编号" },
                        { "Name", "盘点名称" },
                        { "BillType", "单据类型" },
                        { "StkEsBillNo", "外部单据编号" },
                        { "WorkGroup", "班组" },
                        { "Seq", "序号" },
                        { "BatchNo", "批次" },
                        { "MaterialId", "物料Id" },
                        { "MaterialNumber", "物料编码" },
                        { "MaterialName", "物料名称" },
                        { "UnitId", "单位Id" },
                        { "UnitName", "单位名称" },
                        { "UnitNumber", "单位编码" },
                        { "WarehouseId", "仓库Id" },
                        { "WarehouseName", "仓库名称" },
                        { "WarehouseNumber", "仓库编码" },
                        { "WhAreaId", "库区Id" },
                        { "WhAreaName", "库区名称" },
                        { "WhAreaNumber", "库区编码" },
                        { "WhAreaEsNumber", "库区外部编码" },
                        { "WhLocId", "库位Id" },
                        { "WhLocName", "库位名称" },
                        { "WhLocNumber", "库位编码" },
                        { "CountUserName", "盘点人" },
                        { "ContainerId", "容器Id" },
                        { "ContainerNumber", "容器编码" },
                        { "OwnerId", "货主Id" },
                        { "OwnerName", "货主名称" },
                        { "OwnerNumber", "货主编码" },
                        { "ProduceDate", "生产日期" },
                        { "ExpiryDate", "有效期至" },
                        { "AcctQty", "账存数量" },
                        { "CountQty", "盘点数量" },
                        { "GainQty", "盘盈数量" },
                        { "LossQty", "盘亏数量" },
                        { "IsSystem", "是否通过系统生成" },
                        { "EntryMemo", "明细备注" },
                        { "StdPrice", "标准单价" },
                        { "AcctTotalPrice", "账存金额" },
                        { "CountTotalPrice", "实盘金额" },
                        { "DiffTotalPrice", "差异金额" },
                        { "CountTime", "盘点日期" },
            };
        });
    }
    /// <summary>
    /// Nested data holder that pairs a material id and an area id with a quantity carried as text.
    /// </summary>
    public class BinLotQTY
    {
        public long materialId { get; set; }
        public long whAreaId { get; set; }
        /// <summary>
        /// The quantity is stored as a string, so callers must parse it before doing arithmetic
        /// with it.
        /// </summary>
        public string binLotQTY { get; set; }
    }
}

/*
 * Serves a report of outstanding material lines on stock tasks: task headers are joined to their
 * entries and to material, warehouse area, location, unit and finished-product records, and rows
 * whose task or entry is finished, or whose entry is manually closed, are dropped. PageAsync
 * applies the user's filters to that join and returns one sorted page. ExportByQuery reuses
 * PageAsync to build an Excel file. GetReportData and GetReportDataColAlias serve the IReportData
 * contract: rows picked by entry Id, and a cached map from their property names to column
 * captions.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Mapster;
using NewLife.Configuration;
using Furion;
using Furion.Localization;
using Lanvirex.Application.Service.Common.Dto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application
{
    /// <summary>
    /// 缺料清单明细报表输入
    /// </summary>
    public class ProjShortageMaterialsNewReportInput : BasePageInput
    {
        /// <summary>
        /// 源单据编号
        /// </summary>
        public string? SourceBillNo { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }
        /// <summary>
        /// 源单据类型
        /// </summary>
        public string? BillType { get; set; }
        /// <summary>
        /// 班组
        /// </summary>
        public List<string>? WorkGroup { get; set; }
        /// <summary>
        /// 配料人
        /// </summary>
        public string? IngredientUserName { get; set; }

    }

    /// <summary>
    /// One report row, combining a task header with one of its entries. In the Excel export each
    /// ExporterHeader DisplayName becomes a column caption, and properties marked IsIgnore are left
    /// out of the sheet while still being returned by the paged API.
    /// </summary>
    public class ProjShortageMaterialsNewReportOutput
    {
        /// <summary>
        /// 任务单Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务Id")]
        public long Id { get; set; }
        /// <summary>
        /// 任务单明细Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务单明细Id")]
        public long EntryId { get; set; }
        /// <summary>
        /// 源单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "源单编号")]

        public string SourceBillNo { get; set; }
        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string WorkGroup { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单据类型")]
        public string? BillType { get; set; }
        /// <summary>
        /// 工单号
        /// </summary>
        [ExporterHeader(DisplayName = "工单号")]
        public string? WorkBillNo { get; set; }
        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "物料Id")]
        public long MaterialId { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "物料名称")]
        public string MaterialName { get; set; }
        /// <summary>
        /// 成品物料Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "成品物料Id")]
        public long? ProductMaterialId { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料编码")]
        public string? ProductMaterialNumber { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "成品物料名称")]
        public string? ProductMaterialName { get; set; }
        /// <summary>
        /// 来源库区
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "来源库区Id")]
        public long? SrcWhAreaId { get; set; }
        /// <summary>
        /// 来源库区
        /// </summary>
        [ExporterHeader(DisplayName = "来源库区编码")]
        public string? SrcWhAreaNumber { get; set; }
        /// <summary>
        /// 来源库区
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "来源库区名称")]
        public string? SrcWhAreaName { get; set; }
        /// <summary>
        /// 来源库位
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "来源库位Id")]
        public long? SrcWhLocId { get; set; }
        /// <summary>
        /// 来源库位
        /// </summary>
        [ExporterHeader(DisplayName = "来源库位编码")]
        public string? SrcWhLocNumber { get; set; }
        /// <summary>
        /// 来源库位
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "来源库位名称")]
        public string? SrcWhLocName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public Decimal Qty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "已执行数量")]
        public Decimal ExecQty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "被释放锁定数量")]
        public Decimal ReleaseLockQty { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单位Id")]
        public long UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单位名称")]
        public string UnitName { get; set; }
        /// <summary>
        /// 提前出库数量
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "提前出库数量")]
        public decimal? AheadOutQty { get; set; }
        /// <summary>
        /// 提前出库工单号
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "提前出库工单号")]
        public string? AheadWorkBillNo { get; set; }
        /// <summary>
        /// 配料人
        /// </summary>
        [ExporterHeader(DisplayName = "配料人")]
        public string IngredientUserName { get; set; }
        /// <summary>
        /// 源单明细数量
        /// </summary>
        [ExporterHeader(DisplayName = "源单明细数量")]
        public decimal? SrcBillEntryQty { get; set; }
    }


    /// <summary>
    /// 缺料清单明细报表服务
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjShortageMaterialsNewReport", Order = 100)]
    public class ProjShortageMaterialsNewReportService : LanvirexBaseService<StkTask, ProjShortageMaterialsNewReportInput, ProjShortageMaterialsNewReportOutput>, IReportData
    {
        /// <summary>
        /// Kept so GetReportDataColAlias can resolve the memory cache on demand instead of taking
        /// it as a constructor dependency.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// 编码规则服务
        /// </summary>
        protected SysCodeRuleService SysCodeRuleService { get; }

        public ProjShortageMaterialsNewReportService(IServiceProvider serviceProvider,
            SqlSugarRepository<StkTask> rep, SysCodeRuleService sysCodeRuleService) : base(serviceProvider, rep)
        {
            // Exposed as a protected property so derived services can use the code rule service.
            SysCodeRuleService = sysCodeRuleService;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// 缺料清单明细报表记录分页查询
        /// </summary>
        /// <param name="input">分页查询输入参数</param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<ProjShortageMaterialsNewReportOutput>> PageAsync(ProjShortageMaterialsNewReportInput input)
        {
            // Both query stages below are built on this one context, so they compose into a single
            // database query.
            var db = Rep.Context;
            // The inner join on equal Ids drops any task that has no entry rows. The left joins
            // keep the entry even when its material, area, unit, location or product record is
            // missing, leaving those columns null. The location is matched only when it belongs to
            // the entry's source area, so a location stored under another area shows as null.
            // Material number filtering has two modes: a plain value is matched as a substring,
            // while text that IsNeedSplit flags is broken up by SplitStr and matched exactly
            // against each piece.
            var t1 = db.Queryable<StkTask>()
                        .InnerJoin<StkTaskEntry>((t1, t2) => t1.Id == t2.Id)
                        .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                        .LeftJoin<BdWhArea>((t1, t2, t3, t4) => t2.SrcWhAreaId == t4.Id)
                        .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t2.UnitId == t5.Id)
                        .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5, t6) => t2.SrcWhLocId == t6.Id && t4.Id == t6.WhAreaId)
                        .LeftJoin<BdMaterial>((t1, t2, t3, t4, t5, t6, t7) => t1.ProductMaterialId == t7.Id)
                        .Where((t1, t2, t3, t4, t5, t6, t7) => t1.Status != StkTaskStatus.Finished && t2.EntryStatus != StkTaskEntryStatus.Finished && t2.EntryStatus != StkTaskEntryStatus.ManualClosed &&t1.TaskType == StkTaskType.Out)
                        .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && !input.MaterialNumber.IsNeedSplit(), (t1, t2, t3, t4, t5, t6, t7) => t3.Number.Contains(input.MaterialNumber))
                        .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && input.MaterialNumber.IsNeedSplit(), (t1, t2, t3, t4, t5, t6, t7) => input.MaterialNumber.SplitStr().Contains(t3.Number))
                        .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2, t3, t4, t5, t6) => t3.Name.Contains(input.MaterialName));

            // The join is wrapped as a subquery typed as the output row. The source bill filter
            // can then run on the computed SourceBillNo column, and OrderBuilder sorts by output
            // property names. SourceBillNo takes WorkBillNo unless that is null or whitespace, and
            // falls back to SrcBillNo otherwise. For example, WorkBillNo "WB7" with SrcBillNo
            // "SO01" gives "WB7", so searching "SO01" will not find that row, while WorkBillNo " "
            // gives "SO01". Distinct collapses rows that are identical in every projected column
            // before paging, so page counts reflect distinct rows.
            var query = db.Queryable<ProjShortageMaterialsNewReportOutput>(
                t1.WhereIF(input.WorkGroup != null && input.WorkGroup.Count > 0, (t1, t2, t3, t4, t6) => input.WorkGroup.Contains(t1.WorkGroup))
                        .WhereIF(!string.IsNullOrEmpty(input.BillType), (t1, t2, t3, t4, t5, t6) => t1.SrcBillType == input.BillType)
                        .WhereIF(!string.IsNullOrEmpty(input.IngredientUserName), (t1, t2, t3, t4, t5, t6) => t1.IngredientUserName == input.IngredientUserName)
                        .Select((t1, t2, t3, t4, t5, t6, t7) => new ProjShortageMaterialsNewReportOutput
                        {
                            Id = t1.Id,
                            EntryId = t2.EntryId,
                            BillType = t1.SrcBillType,
                            SourceBillNo = string.IsNullOrWhiteSpace(t1.WorkBillNo) ? t1.SrcBillNo : t1.WorkBillNo,
                            WorkBillNo = t1.WorkBillNo,
                            WorkGroup = t1.WorkGroup,
                            MaterialId = t3.Id,
                            MaterialNumber = t3.Number,
                            MaterialName = t3.Name,
                            ProductMaterialId = t7.Id,
                            ProductMaterialNumber = t7.Number,
                            ProductMaterialName = t7.Name,
                            SrcWhAreaId = t4.Id,
                            SrcWhAreaNumber = t4.Number,
                            SrcWhAreaName = t4.Name,
                            SrcWhLocId = t6.Id,
                            SrcWhLocNumber = t6.Number,
                            SrcWhLocName = t6.Name,
                            Qty = t2.Qty,
                            ExecQty = t2.ExecQty,
                            ReleaseLockQty = t2.ReleaseLockQty,
                            UnitId = t5.Id,
                            UnitNumber = t5.Number,
                            UnitName = t5.Name,
                            IngredientUserName = t1.IngredientUserName,
                            SrcBillEntryQty = t2.SrcBillEntryQty
                        }))
                .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo) && !input.SourceBillNo.IsNeedSplit(), p => p.SourceBillNo.Contains(input.SourceBillNo))
                .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo) && input.SourceBillNo.IsNeedSplit(), p => input.SourceBillNo.SplitStr().Contains(p.SourceBillNo))
                
                .Distinct()
                .OrderBuilder(input);

            // Paging runs after the filters, Distinct and the sort, so Page and PageSize apply to
            // the final rows.
            return await query.ToPagedListAsync(input.Page, input.PageSize);
        }


        /// <summary>
        /// 根据指定的查询条件导出缺料清单明细报表数据--可导出勾选ids
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("exportByQuery")]
        public async Task<FileContentResult> ExportByQuery(ProjShortageMaterialsNewReportInput input)
        {
            // The caller's input object is overwritten here, so the export ignores whatever page
            // the client sent and always starts from the first row.
            input.Page = 1;
            // Caps the export at 50000 rows in a single page; matching rows beyond that are not
            // included in the file.
            input.PageSize = 50000;
            // Reusing PageAsync keeps the export's filters and sort order identical to what the
            // screen shows.
            var datas = await PageAsync(input);
            // The exporter reads the ExporterHeader attributes on the output type, so ignored
            // properties become no columns and display names become headers.
            var exporter = new ExcelExporter();
            // Only the items of the page are written; the total count from the paged result is not
            // used.
            var result = await exporter.ExportAsByteArray(datas.Items.ToList());
            // The localized name template receives a timestamp to the second, for example a call
            // at 14:05:09 produces a name ending in a 14-digit stamp such as ...140509.xlsx.
            var fileName = L.Text["缺料清单报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")];

            // The file bytes are already complete, so Task.FromResult only wraps the result to
            // satisfy the async signature; the MIME type marks the content as an xlsx workbook.
            return await Task.FromResult(new FileContentResult(result, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") { FileDownloadName = fileName });
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public List<dynamic> GetReportData(StringIdsInput input)
        {
            // Every id string must parse as a long. A non-numeric entry makes long.Parse throw
            // FormatException, and a null Ids list fails before any query runs.
            List<long> ids = input.Ids.Select(long.Parse).ToList();
            // Same joins and status filters as PageAsync, but rows are chosen only by entry Id and
            // no user filters apply. The list is materialized here, so the anonymous projection
            // below runs in memory. An empty ids list yields an empty result.
            var query = Rep.AsQueryable()
                        .InnerJoin<StkTaskEntry>((t1, t2) => t1.Id == t2.Id)
                        .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                        .LeftJoin<BdWhArea>((t1, t2, t3, t4) => t2.SrcWhAreaId == t4.Id)
                        .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t2.UnitId == t5.Id)
                        .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5, t6) => t2.SrcWhLocId == t6.Id && t4.Id == t6.WhAreaId)
                        .LeftJoin<BdMaterial>((t1, t2, t3, t4, t5, t6, t7) => t1.ProductMaterialId == t7.Id)
                        .Where((t1, t2, t3, t4, t5, t6, t7) => t1.Status != StkTaskStatus.Finished && t2.EntryStatus != StkTaskEntryStatus.Finished && t2.EntryStatus != StkTaskEntryStatus.ManualClosed)
                        .Where((t1, t2, t3, t4, t5, t6, t7) => ids.Contains(t2.EntryId))
                .Select((t1, t2, t3, t4, t5, t6, t7) => new ProjShortageMaterialsNewReportOutput
                {
                    Id = t1.Id,
                    EntryId = t2.EntryId,
                    BillType = t1.SrcBillType,
                    SourceBillNo = string.IsNullOrWhiteSpace(t1.WorkBillNo) ? t1.SrcBillNo : t1.WorkBillNo,
                    WorkBillNo = t1.WorkBillNo,
                    WorkGroup = t1.WorkGroup,
                    MaterialId = t3.Id,
                    MaterialNumber = t3.Number,
                    MaterialName = t3.Name,
                    ProductMaterialId = t4.Id,
                    ProductMaterialNumber = t4.Number,
                    ProductMaterialName = t4.Name,
                    SrcWhAreaId = t4.Id,
                    SrcWhAreaNumber = t4.Number,
                    SrcWhAreaName = t4.Name,
                    SrcWhLocId = t6.Id,
                    SrcWhLocNumber = t6.Number,
                    SrcWhLocName = t6.Name,
                    Qty = t2.Qty,
                    ExecQty = t2.ExecQty,
                    ReleaseLockQty = t2.ReleaseLockQty,
                    UnitId = t5.Id,
                    UnitNumber = t5.Number,
                    UnitName = t5.Name,
                    IngredientUserName = t1.IngredientUserName,
                    SrcBillEntryQty = t2.SrcBillEntryQty
                }).Distinct().ToList();

            // Each anonymous row carries exactly the 23 properties keyed in GetReportDataColAlias,
            // so every caption in that map finds a value here. Adding a property to one without
            // the other leaves a column without data or a value without a caption. The product
            // material fields are projected above but not copied into these rows.
            return query.Select(p => new
            {
                p.Id,
                p.EntryId,
                p.SourceBillNo,
                p.WorkBillNo,
                p.BillType,
                p.MaterialId,
                p.MaterialName,
                p.MaterialNumber,
                p.SrcWhAreaId,
                p.SrcWhAreaNumber,
                p.SrcWhAreaName,
                p.SrcWhLocId,
                p.SrcWhLocNumber,
                p.SrcWhLocName,
                p.Qty,
                p.ExecQty,
                p.ReleaseLockQty,
                p.WorkGroup,
                p.UnitId,
                p.UnitNumber,
                p.UnitName,
                p.IngredientUserName,
                p.SrcBillEntryQty
            }).Cast<dynamic>().ToList();
        }

        /// <summary>
        /// 获取报表输出列及别名
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, dynamic> GetReportDataColAlias()
        {
            // The cache is resolved through the stored service provider on each call rather than
            // held in a field.
            var _cache = App.GetService<IMemoryCache>(_serviceProvider);
            // The key combines the runtime type name with a fixed suffix, so a derived service
            // gets its own entry. The factory runs only when no entry exists, after which every
            // caller shares the same dictionary instance, and any change a caller makes to it is
            // seen by later calls.
            return _cache.GetOrCreate(GetType().Name + "_GetReportDataColAlias", cacheEntry =>
            {
                // NeverRemove keeps the entry through memory-pressure compaction, so the map is
                // built at most once for the lifetime of the cache unless it is removed
                // explicitly.
                cacheEntry.Priority = CacheItemPriority.NeverRemove;
                // Keys are property names of the rows from GetReportData and values are the
                // captions shown for those columns; keys are case-sensitive and must match the
                // property names exactly.
                return new Dictionary<string, dynamic>
        {
            { "Id", "任务单Id"},
            { "EntryId", "任务明细Id"},
            { "SourceBillNo", "源单编号"},
            { "WorkBillNo", "工单号"},
            { "BillType", "源单据类型"},
            { "MaterialId", "物料Id"},
            { "MaterialName", "物料名称"},
            { "MaterialNumber", "物料编码"},

            { "SrcWhAreaId", "来源库区Id"},
            { "SrcWhAreaNumber", "来源库区编码"},
            { "SrcWhAreaName", "来源库区名称"},
            { "SrcWhLocId", "来源库位Id"},
            { "SrcWhLocNumber", "来源库位编码"},
            { "SrcWhLocName", "来源库位名称"},
            { "Qty", "数量"},
            { "ExecQty", "已执行数量"},
            { "ReleaseLockQty", "被释放锁定数量"},
            { "WorkGroup", "班组"},
            { "UnitId", "单位Id"},
            { "UnitNumber", "单位编码"},
            { "UnitName", "单位名称"},
             { "IngredientUserName", "配料人"},
             { "SrcBillEntryQty", "源单明细数量"},
        };
            });
        }
    }






    /// <summary>
    /// Paging input with the same source bill, material, bill type and work group filters as the
    /// new report input, but without the ingredient user filter.
    /// </summary>
    public class ProjShortageMaterialsReportInput : BasePageInput
    {
        /// <summary>
        /// 源单据编号
        /// </summary>
        public string? SourceBillNo { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }
        /// <summary>
        /// 源单据类型
        /// </summary>
        public string? BillType { get; set; }
        /// <summary>
        /// 班组
        /// </summary>
        public List<string>? WorkGroup { get; set; }
    }
}

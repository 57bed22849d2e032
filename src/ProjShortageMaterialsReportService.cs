/*
 * Lists outbound-notice entries that are still short of material, meaning their real allocated
 * quantity is below the required quantity, for paged queries, Excel export and a generic report
 * interface. PageAsync and GetReportData build the same join of notice header, entry, material,
 * product material and unit, apply the same shortage conditions and project into
 * ProjShortageMaterialsReportOutput. ExportByQuery reuses PageAsync with one large page.
 * GetReportDataColAlias supplies the display names for the report columns, built once and kept in
 * the memory cache.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Magicodes.ExporterAndImporter.Excel;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Lanvirex.Core.Entity;
using NewLife.Caching;

namespace Lanvirex.Application;

/// <summary>
/// 缺料清单报表服务 🧩
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjShortageMaterialsReport", Order = 100)]
public class ProjShortageMaterialsReportService : LanvirexBaseService<StkOutNotice, ProjShortageMaterialsReportInput, ProjShortageMaterialsReportOutput>, IDynamicApiController, ITransient, IReportData
{
    /// <summary>
    /// Kept so that IMemoryCache can be resolved from it when the column aliases are requested,
    /// rather than injected through the constructor.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Protected, so derived services can reach the injected code-rule service.
    /// </summary>
    protected SysCodeRuleService SysCodeRuleService { get; }

    /// <summary>
    /// The service provider and repository are also passed to the base service, which exposes the
    /// repository as Rep.
    /// </summary>
    public ProjShortageMaterialsReportService(IServiceProvider serviceProvider, SqlSugarRepository<StkOutNotice> rep, SysCodeRuleService sysCodeRuleService) : base(serviceProvider, rep)
    {
        SysCodeRuleService = sysCodeRuleService;
        _serviceProvider = serviceProvider;
    }

    #region CURD

    /// <summary>
    /// 分页查询缺料清单报表 🔖
    /// </summary>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<ProjShortageMaterialsReportOutput>> PageAsync(ProjShortageMaterialsReportInput input)
    {

        // Entries join their header on the shared Id, while EntryId is the entry's own key. The
        // material, product-material and unit joins are left joins, so an entry with no match
        // still appears with null fields. The shortage rule works like this: with Qty 10,
        // RealAllocateQty 6 and RemainOutQty 4, the row passes every check. If RealAllocateQty
        // were 10, Qty > RealAllocateQty would fail and the row would drop out. A material-number
        // input that IsNeedSplit accepts is split with SplitStr and needs an exact match;
        // otherwise it is a substring match.
        var query = Rep.AsQueryable().InnerJoin<StkOutNoticeEntry>((t1, t2) => t1.Id == t2.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3, t4) => t1.ProductMaterialId == t4.Id)
            .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t2.UnitId == t5.Id)
            .Where((t1, t2, t3, t4, t5) => ((int)t2.EntryStatus != 9999 && (int)t2.EntryStatus != 9998 && t2.RemainOutQty > 0 && t2.Qty - t2.RemainOutQty >= 0 && t2.Qty - t2.RealAllocateQty >= 0
                       && t1.BillType!="TLSQ")
                       && (t2.Qty > t2.RealAllocateQty && t1.RealAllocateStatus != 0) //实际分配数量小于数量，而且实际分配状态非完全分配
                       )
                       .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && !input.MaterialNumber.IsNeedSplit(), (t1, t2, t3, t4, t5) => t3.Number.Contains(input.MaterialNumber))
                       .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && input.MaterialNumber.IsNeedSplit(), (t1, t2, t3, t4, t5) => input.MaterialNumber.SplitStr().Contains(t3.Number))
                       .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2, t3, t4, t5) => t3.Name.Contains(input.MaterialName));

        // The projected query is wrapped with Context.Queryable so that the later filters work on
        // the output column SourceBillNo. That column is computed per row: SCYLQD and WWYLQD take
        // WorkBillNo, FHTZD, QTCKSQ and JSFHTZD take EsBillNo, and every other bill type takes
        // BillNo. Distinct then removes duplicate projected rows before sorting and paging.
        return await Rep.Context.Queryable(query.WhereIF(input.WorkGroup != null && input.WorkGroup.Count > 0, (t1, t2, t3, t4) => input.WorkGroup.Contains(t1.WorkGroup))
                            .WhereIF(!string.IsNullOrEmpty(input.BillType), (t1, t2, t3, t4, t5) => t1.BillType == input.BillType)
                            .Select((t1, t2, t3, t4, t5) => new ProjShortageMaterialsReportOutput
                            {
                                Id = t1.Id,
                                EntryId = t2.EntryId,
                                BillType = t1.BillType,
                                WorkBillNo = t1.WorkBillNo,
                                SourceBillNo = t1.BillType == "SCYLQD" || t1.BillType == "WWYLQD" ? t1.WorkBillNo : t1.BillType == "FHTZD" || t1.BillType == "QTCKSQ" || t1.BillType == "JSFHTZD" ? t1.EsBillNo : t1.BillNo,
                                WorkGroup = t1.WorkGroup,
                                ProductMaterialId = t4.Id,
                                ProductMaterialNumber = t4.Number,
                                ProductMaterialName = t4.Name,
                                MaterialId = t3.Id,
                                MaterialNumber = t3.Number,
                                MaterialName = t3.Name,
                                Qty = t2.Qty,
                                AllocateQty = t2.RealAllocateQty,
                                OutQty = t2.OutQty,
                                RemainOutQty = t2.RemainOutQty,
                                UnitId = t5.Id,
                                UnitNumber = t5.Number,
                                UnitName = t5.Name,
                                AheadOutQty = t2.AheadOutQty,
                                AheadWorkBillNo = t2.AheadWorkBillNo
                            }))
                            .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo) && !input.SourceBillNo.IsNeedSplit(), p => p.SourceBillNo.Contains(input.SourceBillNo))
                            .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo) && input.SourceBillNo.IsNeedSplit(), p => input.SourceBillNo.SplitStr().Contains(p.SourceBillNo))
                            .Distinct().OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);


    }
    /// <summary>
    /// 条件导出缺料清单报表 📢
    /// </summary>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProjShortageMaterialsReportInput input)
    {
        // The query is forced to start from the first page, whatever page the caller sent.
        input.Page = 1;
        // One page of 50000 rows caps the export, and rows beyond that count are not included.
        input.PageSize = 50000;
        var list = (await PageAsync(input)).Items;
        // The workbook columns come from the properties of ProjShortageMaterialsReportOutput.
        var bytes = await new ExcelExporter().ExportAsByteArray(list.ToList());
        // The bytes are already computed, so Task.FromResult only wraps the result. The download
        // name fills the localized template with the current local time in yyyyMMddHHmmss form.
        return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = $"{L.Text["缺料清单报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]}"
        });
    }

    #endregion

    #region 基础报表

    /// <summary>
    /// 获取报表数据
    /// </summary>
    /// <returns></returns>
    public List<dynamic> GetReportData(StringIdsInput input)
    {
        // Every id must parse as a long, and a non-numeric string makes long.Parse throw. These
        // ids are matched against EntryId, not the header Id.
        var idsLong = input.Ids.Select(long.Parse).ToList();
        // Uses the same joins and shortage conditions as PageAsync, with three differences: only
        // EntryStatus 9999 is excluded here, the user filters are replaced by the entry-id list,
        // and no paging is applied.
        var query = Rep.AsQueryable().InnerJoin<StkOutNoticeEntry>((t1, t2) => t1.Id == t2.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .LeftJoin<BdMaterial>((t1, t2, t3, t4) => t1.ProductMaterialId == t4.Id)
            .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t2.UnitId == t5.Id)
            .Where((t1, t2, t3, t4, t5) => ((int)t2.EntryStatus != 9999 && t2.RemainOutQty > 0 && t2.Qty - t2.RemainOutQty >= 0 && t2.Qty - t2.RealAllocateQty >= 0
                       && t1.BillType != "TLSQ")
                       && (t2.Qty > t2.RealAllocateQty && t1.RealAllocateStatus != 0) //实际分配数量小于数量，而且实际分配状态非完全分配
                       && idsLong.Contains(t2.EntryId)
                       );
        // SourceBillNo follows the same bill-type mapping as in PageAsync, so both outputs agree
        // for the same entry.
        var result = query.Select((t1, t2, t3, t4, t5) => new ProjShortageMaterialsReportOutput
        {
            Id = t1.Id,
            EntryId = t2.EntryId,
            BillType = t1.BillType,
            WorkBillNo = t1.WorkBillNo,
            SourceBillNo = t1.BillType == "SCYLQD" || t1.BillType == "WWYLQD" ? t1.WorkBillNo : t1.BillType == "FHTZD" || t1.BillType == "QTCKSQ" || t1.BillType == "JSFHTZD" ? t1.EsBillNo : t1.BillNo,
            WorkGroup = t1.WorkGroup,
            ProductMaterialId = t4.Id,
            ProductMaterialNumber = t4.Number,
            ProductMaterialName = t4.Name,
            MaterialId = t3.Id,
            MaterialNumber = t3.Number,
            MaterialName = t3.Name,
            Qty = t2.Qty,
            AllocateQty = t2.RealAllocateQty,
            OutQty = t2.OutQty,
            RemainOutQty = t2.RemainOutQty,
            UnitId = t5.Id,
            UnitNumber = t5.Number,
            UnitName = t5.Name,
            AheadOutQty = t2.AheadOutQty,
            AheadWorkBillNo = t2.AheadWorkBillNo
        })
            .Distinct();
        // The rows are loaded first and then reshaped into anonymous objects cast to dynamic.
        // Their property names are the keys the alias dictionary is looked up by.
        return result.ToList().Select(p => (dynamic)new { p.Id, p.EntryId, p.SourceBillNo, p.WorkBillNo, p.BillType, p.MaterialId, p.MaterialName, p.MaterialNumber, p.Qty, p.AllocateQty, p.OutQty, p.WorkGroup, p.ProductMaterialId, p.ProductMaterialNumber, p.ProductMaterialName, p.RemainOutQty, p.UnitId, p.UnitNumber, p.UnitName, p.AheadOutQty, p.AheadWorkBillNo }).ToList();
    }

    /// <summary>
    /// 获取报表列的别名
    /// </summary>
    /// <returns></returns>
    public IDictionary<string, object> GetReportDataColAlias()
    {
        // The cache key includes the runtime type name, so a derived service gets its own entry.
        // The dictionary is built only on the first call for that key.
        return _serviceProvider.GetService<IMemoryCache>().GetOrCreate(GetType().Name + "_GetReportDataColAlias", cacheEntry =>
        {
            // NeverRemove keeps the entry from being evicted under memory pressure, though an
            // explicit removal still clears it.
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            // Maps each output property name to the column heading shown in the report.
            return new Dictionary<string, object>
            {
                { "Id","出库通知单Id"},
                { "EntryId","出库通知单明细Id"},
                { "SourceBillNo","源单编号"},
                { "WorkBillNo","工单号"},
                { "BillType","单据类型"},
                { "MaterialId","物料Id"},
                { "MaterialName","物料名称"},
                { "MaterialNumber","物料编码"},
                { "Qty","数量"},
                { "AllocateQty","实际分配数量"},
                { "OutQty","已出库数量"},
                { "WorkGroup","班组"},
                { "ShortageQty","剩余出库数量"},
                { "UnitId","单位Id"},
                { "UnitNumber","单位编码"},
                { "UnitName","单位名称"},
                { "AheadOutQty","提前出库数量"},
                { "AheadWorkBillNo","提前出库工单号"},
            };
        });
    }

    #endregion


}

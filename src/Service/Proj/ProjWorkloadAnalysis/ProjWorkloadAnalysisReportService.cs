/*
 * Builds a per-user warehouse workload report from barcode scan logs, stock count entries, stock
 * cycle records and their barcode entries, limited to users whose account starts with "CK".
 * PageAsync loads each source separately into one shared row shape. It then merges the rows in
 * memory, removes duplicates, maps bill type codes to Chinese category labels and counts work per
 * category for each person. Export calls PageAsync with paging widened to cover the whole result
 * and returns it as an Excel file. All aggregation and paging happen in memory after the queries
 * return.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Lanvirex.Application.Service.Proj.ProjWorkloadAnalysis.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using Yitter.IdGenerator;
using Admin.NET.Core;
using SqlSugar;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.Extensions.DependencyInjection;
using OnceMi.AspNetCore.OSS;

namespace Lanvirex.Application.Service.Proj.ProjWorkloadAnalysis;
/// <summary>
/// Implements Furion's IDynamicApiController, so the public methods below are exposed as API
/// endpoints.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjWorkloadAnalysisReport", Order = 200)]
public class ProjWorkloadAnalysisReportService : IDynamicApiController
{
    private readonly SqlSugarRepository<StkBillType> _repBillType;
    /// <summary>
    /// The Context of this barcode log repository runs every query in PageAsync, including the ones
    /// over other tables.
    /// </summary>
    private readonly SqlSugarRepository<BdBarcodeLog> _rep;
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider"></param>
        /// <param name="emailOptions"></param>
    public ProjWorkloadAnalysisReportService(IServiceProvider serviceProvider, IOptions<EmailOptions> emailOptions)
    {
        _rep = serviceProvider.GetService<SqlSugarRepository<BdBarcodeLog>>();
        _repBillType = serviceProvider.GetService<SqlSugarRepository<StkBillType>>();
    }

    /// <summary>
    /// Common shape that all five queries project into so they can be concatenated; 来源 decides
    /// whether a row counts toward the raw barcode total, and RelBillEntryId keeps the same
    /// material on different bill entries apart.
    /// </summary>
    public class UserBillRow
    {
        public string 人员 { get; set; }
        public string 功能码 { get; set; }
        public long? 物料 { get; set; }
        public string 来源 { get; set; }
        public long? RelBillEntryId { get; set; }
    }

    /// <summary>
    /// 工作量分析报表
    /// </summary>
    /// <returns></returns>
    public async Task<SqlSugarPagedList<ProjWorkloadAnalysisReportExport>> PageAsync(ProjWorkloadAnalysisReportInput input)
    {
        // Only these codes plus "PD" survive the merge filter; several codes share one label, e.g.
        // CGSH, WWCGSH and QTRKSH all count as 收货, and three codes fold into 成品调拨.
        var billTypeMap = new Dictionary<string, string>
        {
            { "QTRKSH", "收货" },
            { "WWCGSH", "收货" },
            { "CGSH", "收货" },
            { "CGRK", "上架" },
        
            {"QTRK", "上架"},
            { "SCYLQDDBD", "发料调拨" },
            { "WWYLQDDBD", "委外调拨" },
            { "CJLLSQDBD", "车间领料" },
            { "SCRKDBD", "生产入库调拨" },
            { "SCTLDBD", "退料调拨" },
            { "ZJDBD", "直接调拨" },
            { "QTCKD", "其他出库" },
            { "WYDBD", "成品调拨" },
            { "JSFHTZDDBD", "成品调拨" },
            { "FHTZDDBD", "成品调拨" },
        };

       
        // 1. 各表分别查询
        var barcodeRows = await _rep.Context.Queryable<BdBarcodeLog>()
            .LeftJoin<SysUser>((t, t1) => t1.Id == t.CreateUserId)
            .Where(t => !string.IsNullOrWhiteSpace(t.CreateUserName))
            .Where((t, t1) => SqlFunc.StartsWith(t1.Account, "CK"))
            .WhereIF(input.DateBegin.HasValue, (t, t1) => t.CreateTime >= input.DateBegin)
            .WhereIF(input.DateEnd.HasValue, (t, t1) => t.CreateTime <= input.DateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.UserName), (t, t1) => t.CreateUserName.Contains(input.UserName))
            .Select(t => new UserBillRow
            {
                人员 = t.CreateUserName,
                功能码 = t.RelBillType,
                物料 = t.MaterialId,
                来源 = "BARCODE",
                RelBillEntryId = t.RelBillEntryId
            })
            .ToListAsync();
        
        // As in every query here, the condition on the joined user's Account also drops rows with
        // no matching user, since a null account cannot start with CK. Count entries are dated by
        // CountTime and credited to CountUserName, and their RelBillEntryId is fixed at 0, so one
        // person counting the same material twice becomes a single row after deduplication.
        var stockCountRows = await _rep.Context.Queryable<StkStockCountEntry>()
            .LeftJoin<SysUser>((t, t1) => t1.Id == t.CountUserId)
            .Where(t => !string.IsNullOrWhiteSpace(t.CountUserName))
            .Where((t, t1) => SqlFunc.StartsWith(t1.Account, "CK"))
            .WhereIF(input.DateBegin.HasValue, t => t.CountTime >= input.DateBegin)
            .WhereIF(input.DateEnd.HasValue,   t => t.CountTime <= input.DateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.UserName), t => t.CountUserName.Contains(input.UserName))
            .Select(t => new UserBillRow
            {
                人员 = t.CountUserName,
                功能码 = "PD",
                物料 = t.MaterialId,
                来源 = "PD",
                RelBillEntryId = 0
            })
            .ToListAsync();
        
        // Cycle rows carry material 0 and entry 0, so all non-cancelled cycles by one person
        // reduce to one PD row, and that key is shared with stockCountBarcodeRows; three cycles
        // plus two count scans by user A yield one 盘点 unit.
        var cycleRows = await _rep.Context.Queryable<ProjStockCycle>()
            .LeftJoin<SysUser>((t, t1) => t1.Id == t.CreateUserId)
            .Where(t => !string.IsNullOrWhiteSpace(t.CreateUserName))
            .Where((t, t1) => SqlFunc.StartsWith(t1.Account, "CK"))
            .Where(t => t.IsCancel == false)
            .Where(t => !string.IsNullOrWhiteSpace(t.CreateUserName))
            .WhereIF(input.DateBegin.HasValue, t => t.CreateTime >= input.DateBegin)
            .WhereIF(input.DateEnd.HasValue,   t => t.CreateTime <= input.DateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.UserName), t => t.CreateUserName.Contains(input.UserName))
            .Select(t => new UserBillRow
            {
                人员 = t.CreateUserName,
                功能码 = "PD",
                物料 = 0,
                来源 = "PD",
                RelBillEntryId = 0
            })
            .ToListAsync();

        // There is no blank-name filter in SQL here; blank names are removed after merging. These
        // rows are tagged BARCODE, so each one adds to SUM even though together they add at most
        // one 盘点 unit.
        var stockCountBarcodeRows = await _rep.Context.Queryable<StkStockCountBarcodeLog>()
            .LeftJoin<SysUser>((t, t1) => t1.Id == t.CreateUserId)
            .Where((t, t1) => SqlFunc.StartsWith(t1.Account, "CK"))
            .WhereIF(input.DateBegin.HasValue, t => t.CreateTime >= input.DateBegin)
            .WhereIF(input.DateEnd.HasValue,   t => t.CreateTime <= input.DateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.UserName), t => t.CreateUserName.Contains(input.UserName))
            .Select(t => new UserBillRow
            {
                人员 = t.CreateUserName,
                功能码 = "PD",
                物料 = 0,
                来源 = "BARCODE",
                RelBillEntryId = 0
            })
            .ToListAsync();

        // Each non-cancelled cycle is paired with the barcode entries whose Id equals the cycle's
        // Id, giving one row per pair with the entry's material; the date and user filters apply
        // to the cycle header.
        var cycleBarcodeRows = await _rep.Context.Queryable<ProjStockCycle>()
            .InnerJoin<ProjStockCycleBarcodeEntry>((c, b) => c.Id == b.Id)
            .LeftJoin<SysUser>((c, b,t1) => t1.Id == c.CreateUserId)
            .Where(c => c.IsCancel == false)
            .Where(c => !string.IsNullOrWhiteSpace(c.CreateUserName))
            .Where((c,b,t1) => SqlFunc.StartsWith(t1.Account, "CK"))
            .WhereIF(input.DateBegin.HasValue,   c => c.CreateTime >= input.DateBegin)
            .WhereIF(input.DateEnd.HasValue,     c => c.CreateTime <= input.DateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.UserName), c => c.CreateUserName.Contains(input.UserName))
            .Select((c,b) => new UserBillRow
            {
                人员 = c.CreateUserName,
                功能码 = "PD",
                物料 = b.MaterialId,
                来源 = "BARCODE",
                RelBillEntryId = 0
            })
            .ToListAsync();

        // 2. 合并 + 单据码翻译 + 去空值
        var allRows = barcodeRows.Concat(stockCountRows)
            .Concat(cycleRows)
            .Concat(stockCountBarcodeRows)
            .Concat(cycleBarcodeRows)
            .Where(x => !string.IsNullOrEmpty(x.功能码))
            .Where(x => !string.IsNullOrWhiteSpace(x.人员))
            .Where(x => x.功能码 == "PD" || billTypeMap.ContainsKey(x.功能码))
            .ToList();

        // Counting happens in two stages: first distinct (person, code, material, entry) rows,
        // then a count per (person, label, entry). User A scanning material 5 three times and
        // material 6 once on CGSH entry 10 gives 收货 = 2. The same material under both CGSH and
        // WWCGSH on one entry counts twice, because the codes still differ when duplicates are
        // removed.
        var typeCounts = allRows
            .GroupBy(x => new { x.人员, x.功能码, x.物料, x.RelBillEntryId }) // 按人员+码+物料去重
            .Select(g => g.First())                            // 物料重复的行丢掉
            .Select(x => new
            {
                x.人员,
                类型 = x.功能码 == "PD" ? "盘点" : billTypeMap[x.功能码],   // ← 这里换中文
                x.RelBillEntryId,
            })
            .GroupBy(x => new { x.人员, x.类型, x.RelBillEntryId })
            .Select(g => new { 人员 = g.Key.人员, 类型 = g.Key.类型, RelBillEntryId = g.Key.RelBillEntryId, 数量 = g.Count() })
            .ToList();

        // 统计BarcodeFlag的数量
        var barcodeSumMap = allRows
            .Where(x => x.来源 == "BARCODE")
            .GroupBy(x => x.人员)
            .ToDictionary(
                g => g.Key,
                g => g.Count()
            );

        // ③ 拼装结果
        var list = typeCounts
            .GroupBy(x => x.人员)
            .Select(g =>
            {
                // 先建一个 字典：类型 -> 数量
                var dict = g.GroupBy(x => x.类型)
                    .ToDictionary(
                        x => x.Key,
                        x => x.Sum(y => y.数量)
                    );
        
                // Labels a person never reached read as 0. SumWorkQty adds all eleven labels,
                // which covers every label the map or PD can produce, so it equals the total of
                // dict. SUM is the raw BARCODE row count before duplicates are removed, so in the
                // example above it would be 4 while 收货 is 2. A person appears only if at least one
                // of their rows survives the filters.
                return new ProjWorkloadAnalysisReportExport
                {
                    UserName = g.Key,
                    SH = dict.GetValueOrDefault("收货"),
                    SJ = dict.GetValueOrDefault("上架"),
                    FLDB = dict.GetValueOrDefault("发料调拨"),
                    WWDB = dict.GetValueOrDefault("委外调拨"),
                    CJLL = dict.GetValueOrDefault("车间领料"),
                    SCRKDB = dict.GetValueOrDefault("生产入库调拨"),
                    TLDB = dict.GetValueOrDefault("退料调拨"),
                    ZJDB = dict.GetValueOrDefault("直接调拨"),
                    QTCK = dict.GetValueOrDefault("其他出库"),
                    CPDB = dict.GetValueOrDefault("成品调拨"),
                    PD= dict.GetValueOrDefault("盘点"),
                    SumWorkQty = dict.GetValueOrDefault("收货") + dict.GetValueOrDefault("上架") + dict.GetValueOrDefault("发料调拨") + dict.GetValueOrDefault("委外调拨")+dict.GetValueOrDefault("车间领料")
                    +dict.GetValueOrDefault("生产入库调拨")+dict.GetValueOrDefault("退料调拨")+dict.GetValueOrDefault("直接调拨")+dict.GetValueOrDefault("其他出库")+dict.GetValueOrDefault("成品调拨")+dict.GetValueOrDefault("盘点"),
                    SUM = barcodeSumMap.GetValueOrDefault(g.Key)
                };
            })
            .OrderBy(x => x.UserName)   // 注意：导出列名现在叫 UserName
            .ToList();
        // 3. 手工分页
        var totalCount = list.Count;
        // Page is 1-based; page 2 with size 20 skips 20 people and takes the next 20. Total counts
        // people, not source rows, and a page of 0 gives a negative skip, which LINQ treats as 0.
        var pageList = list.Skip((input.Page - 1) * input.PageSize)
            .Take(input.PageSize)
            .ToList();

        return new SqlSugarPagedList<ProjWorkloadAnalysisReportExport>
        {
            Total = totalCount,
            Items = pageList
        };
    }
    
    /// <summary>
    /// Returns the whole report as an .xlsx download; the caller's input object is changed in
    /// place.
    /// </summary>
    public virtual async Task<FileContentResult> Export(ProjWorkloadAnalysisReportInput input)
    {
        var exporter = new ExcelExporter();
        // Page and PageSize are overridden here so the export starts from the first row.
        input.Page = 1;
        // The export therefore holds at most 99999 people.
        input.PageSize = 99999;
        var exportAll = await PageAsync(input);
        var res = new FileContentResult(await exporter.ExportAsByteArray(exportAll.Items.ToList()),
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        // The file name carries today's date in the current culture's long date pattern, passed
        // through the localizer.
        res.FileDownloadName = L.Text["工作量分析报表{0}.xlsx", DateTime.Now.ToString("D")];
        return await Task.FromResult(res);
    }
}

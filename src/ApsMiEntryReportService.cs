using Magicodes.ExporterAndImporter.Core.Extension;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using SqlSugar;
namespace Lanvirex.Application;

/// <summary>
/// 生产排程明细报表
/// </summary>
[ApiDescriptionSettings("生产排程明细报表", Name = "ApsMiEntryReport", Order = 100)]
public class ApsMiEntryReportService : IDynamicApiController, ITransient,IReportData
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    private IServiceProvider ServiceProvider { get; }

    private SqlSugarRepository<ApsMiEntry> Rep { get; }

    public ApsMiEntryReportService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        Rep = serviceProvider.GetService<SqlSugarRepository<ApsMiEntry>>();
    }

    #region

    /// <summary>
    /// 生产排产明细分页列表
    /// </summary>
    /// <returns></returns>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<ApsMiEntryReportOutput>> PageAsync(
        [FromBody] ApsMiEntryReportInput input)
    {
        // Entries are joined to their order, and the IsPause test runs on the joined order, so
        // entries with no matching order drop out along with paused ones: a missing flag is null,
        // and null never equals false in SQL. Text filters match substrings. Both date ranges
        // include their end points. When Ids is set, only those entries are returned, and an empty
        // list returns no rows. JobSwitchTime adds up the slot times of every record naming this
        // order's org id on either side, A or B. TotalFinishQty sums FinishQty over all entries of
        // the same order, whatever the date filters are, and shows 0 where that sum is null. The
        // line is the entry's own; the schedule start and end are the first and last dates of the
        // order's entries, also whatever the date filters are. Rows come back in schedule-date
        // order.
        var records = await Rep.AsQueryable().LeftJoin<ApsMi>((apsMiEntry, apsMi) => apsMiEntry.ApsMiId == apsMi.Id)
            .Where((apsMiEntry, apsMi) => apsMi.IsPause == false)
            .WhereIF(input.ApsMiStatus != null, (apsMiEntry, apsMi) => apsMi.Status == input.ApsMiStatus)
            .WhereIF(!string.IsNullOrWhiteSpace(input.MiBillNo), (apsMiEntry, apsMi) =>
                apsMi.MiBillNo.Contains(input.MiBillNo))
            .WhereIF(!string.IsNullOrWhiteSpace(input.EsBillNo), (apsMiEntry, apsMi) =>
                apsMi.EsBillNo.Contains(input.EsBillNo))
            .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialNumber), (apsMiEntry, apsMi) =>
                apsMi.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialName), (apsMiEntry, apsMi) =>
                apsMi.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrWhiteSpace(input.BatchNo), (apsMiEntry, apsMi) =>
                apsMi.BatchNo.Contains(input.BatchNo))
            .WhereIF(input.DateBegin != null, (apsMiEntry, apsMi) => apsMiEntry.Date >= input.DateBegin)
            .WhereIF(input.DateEnd != null, (apsMiEntry, apsMi) => apsMiEntry.Date <= input.DateEnd)
            .WhereIF(input.DeliveryTimeBegin != null, (apsMiEntry, apsMi) => apsMi.DeliveryTime >= input.DeliveryTimeBegin)
            .WhereIF(input.DeliveryTimeEnd != null, (apsMiEntry, apsMi) => apsMi.DeliveryTime <= input.DeliveryTimeEnd)
            .WhereIF(input.Ids!=null, (apsMiEntry, apsMi) => input.Ids.Contains(apsMiEntry.Id))
            .Select((apsMiEntry, apsMi) => new ApsMiEntryReportOutput()
            {
                Id = apsMiEntry.Id,
                MiBillNo = apsMi.MiBillNo,
                EsBillNo = apsMi.EsBillNo,
                MaterialNumber = apsMi.MaterialNumber,
                MaterialName = apsMi.MaterialName,
                MaterialSpec = apsMi.MaterialSpec,
                BatchNo = apsMi.BatchNo,
                ApsInventoryRiskStatus = apsMi.ApsInventoryRiskStatus,
                ApsDeliveryStatus = apsMi.ApsDeliveryStatus,
                DeliveryTime = apsMi.DeliveryTime,
                ProduceTime = apsMi.ProduceTime,
                JobSwitchTime = SqlFunc.Subqueryable<ApsSlotTimeRecord, ApsSlotTime>((apsSlotTimeRecord, apsSlotTime)=>new JoinQueryInfos(JoinType.Inner,apsSlotTime.Id==apsSlotTimeRecord.ApsSlotTimeId))
                    .Where((apsSlotTimeRecord, apsSlotTime)=>apsSlotTimeRecord.ApsMiOrgIdA==apsMi.ApsMiOrgId||apsSlotTimeRecord.ApsMiOrgIdB==apsMi.ApsMiOrgId)
                    .Select((apsSlotTimeRecord, apsSlotTime)=>SqlFunc.AggregateSum(apsSlotTime.Time)),
                Date = apsMiEntry.Date,
                Qty = apsMiEntry.Qty,
                FinishQty = apsMiEntry.FinishQty,
                WorkingMinutes = apsMiEntry.WorkingMinutes,
                TotalWorkingMinutes = apsMi.TotalWorkingMinutes,
                ReleaseQty = apsMi.ReleaseQty,
                TotalFinishQty = SqlFunc.MappingColumn(
                    (n) => SqlFunc.IsNullOrEmpty(n) ? 0 : n, SqlFunc.Subqueryable<ApsMiEntry>()
                        .Where(e => e.ApsMiId == apsMi.Id)
                        .Select(e => SqlFunc.AggregateSum(e.FinishQty)).ToSqlString()),
                CreateTime = apsMiEntry.CreateTime,
                PrdLineNumber = SqlFunc.Subqueryable<PrdLine>().Where(l => l.Id == apsMiEntry.LineId).Select(l => l.Number),
                PrdLineName = SqlFunc.Subqueryable<PrdLine>().Where(l => l.Id == apsMiEntry.LineId).Select(l => l.Name),
                MoQty = apsMi.MiQty,
                StartDate = SqlFunc.Subqueryable<ApsMiEntry>().Where(e => e.ApsMiId == apsMi.Id).Min(e => e.Date),
                EndDate = SqlFunc.Subqueryable<ApsMiEntry>().Where(e => e.ApsMiId == apsMi.Id).Max(e => e.Date),
            }).OrderBy(u => u.Date).ToPagedListAsync(input.Page, input.PageSize);

        return records;
    }

    /// <summary>
    /// 导出
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery([Required] ApsMiEntryReportInput input)
    {
        // The export runs the paged query as one page, so at most 50000 rows reach the file. Every
        // other filter in the input still applies.
        input.Page = 1;
        input.PageSize = 50000;

        var pagedList = await PageAsync(input);

        var bytes = await new ExcelExporter().ExportAsByteArray(pagedList.Items.ToList());
        // The name uses the server's local time to the second, so two exports in the same second
        // get the same name.
        string fileName = $"排程报表_{DateTimeOffset.Now:yyyyMMddHHmmss}.xlsx";

        return await Task.FromResult(new FileContentResult(bytes, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = fileName
        });
    }

    #endregion

    public List<object> GetReportData(SysReportTemplate reportTemplate, StringIdsInput input)
    {
        // Only Ids and paging are set here, and the single page is sized to the number of ids so
        // every selected entry is returned. Each id string must parse as a long, or
        // Convert.ToInt64 throws.
        var records= PageAsync(new ApsMiEntryReportInput()
        {
            Ids = input.Ids.Select(r=>Convert.ToInt64(r)).ToList(),
            Page = 1,
            PageSize = Math.Max(input.Ids.Count, 1),
        }) .Result.Items;
        return records.Cast< object >().ToList();
    }

    public IDictionary<string, object> GetReportDataColAlias()
    {
        // Keys must match the ApsMiEntryReportOutput property names. Entries with an empty alias
        // get no caption.
        return new Dictionary<string, object>()
        {
            { "MiBillNo", "制令单号" },
            { "EsBillNo", "外部系统单号" },
            { "MaterialNumber", "产品编码" },
            { "MaterialName", "产品名称" },
            { "MaterialSpec", "规格型号" },
            { "BatchNo", "批号" },
            { "ApsInventoryRiskStatus", "" },
            { "ApsDeliveryStatus", "" },
            { "DeliveryTime", "订单交期" },
            { "ProduceTime", "" },
            { "JobSwitchTime", "作业切换时间" },
            { "Date", "排程日期" },
            { "Qty", "排程数量" },
            { "FinishQty", "汇报数量" },
            { "WorkingMinutes", "工时（分钟）" },
            { "TotalWorkingMinutes", "总共工时（分钟）" },
            { "ReleaseQty", "释放数量" },
            { "TotalFinishQty", "累计汇报数量" },
            { "CreateTime", "创建时间" },

        };
    }
}

public class ApsMiEntryReportInput:BasePageInput
{
    /// <summary>
    /// 制令单号
    /// </summary>
    public string MiBillNo { get; set; }

    /// <summary>
    /// 外部系统单号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    public string BatchNo { get; set; }

    /// <summary>
    /// 计划状态
    /// </summary>
    public ApsMiStatus? ApsMiStatus { get; set; }

    /// <summary>
    /// 物料交期
    /// </summary>
    public DateTime? DeliveryTimeBegin { get; set; }
    
    
    /// <summary>
    /// 物料交期
    /// </summary>
    public DateTime? DeliveryTimeEnd { get; set; }

    /// <summary>
    /// 排程日期
    /// </summary>
    public DateTime? DateBegin { get; set; }
    public DateTime? DateEnd { get; set; }
    
    public List<long> Ids { get; set; }
}

/*
 * Builds a paged pump maintenance report. PageAsync reads pumps that are not forbidden, joins each
 * pump's storage-area name, and projects every match into an OpcPumpReportOutput row. Each row's
 * ExporterHeader attributes supply the column titles when it is exported.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using OpcDemo.Report;
using SqlSugar;

namespace Lanvirex.Application;

[ApiDescriptionSettings("OPCUA报表", Name = "OpcPumpReport", Order = 100)]
public class OpcPumpReportService : OpcReportBase<OpcPumpReportInput, OpcPumpReportOutput>
{
    public OpcPumpReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
    {
    }

    public override async Task<SqlSugarPagedList<OpcPumpReportOutput>> PageAsync(OpcPumpReportInput input)
    {
        // Change<BdPump>() reuses the base repository, typed for change events, to query the pump
        // table. The number and name filters are substring matches and apply only when non-empty,
        // so "P1" also matches "P10". RepairInfo is "不维护" when IsRepair is true and "需维护"
        // otherwise.
        return await Rep.Change<BdPump>().AsQueryable()
            .LeftJoin<BdWhLoc>((t1, t2) => t1.WhLocId == t2.Id)
            .LeftJoin<EngEquipment>((t1, t2, t3) => t1.Number == t3.Number)
            .LeftJoin<OpcDataSetting>((t1, t2, t3, t4) => t4.EquipmentId == t3.Id 
                && (int)t4.DataPointType == 4)
            .Where((t1, t2, t3, t4) => t1.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.PumpNumber), (t1, t2, t3, t4) => t1.Number.Contains(input.PumpNumber))
            .WhereIF(!string.IsNullOrEmpty(input.PumpName), (t1, t2, t3, t4) => t1.Name.Contains(input.PumpName))
            .Select((t1, t2, t3, t4) => new OpcPumpReportOutput
            {
               WhLocName = t2.Name,
               PumpName = t1.Name,
               PumpNumber = t1.Number,
               RepairCount=t1.RepairCount,
               RepairSwitchCount = t1.RepairSwitchCount,
               RepairInfo = t1.IsRepair?"不维护":"需维护",
               BeginRepairTime=t1.BeginRepairTime,
            }).ToPagedListAsync(input.Page, input.PageSize);
    }
}

/// <summary>
/// One report row per pump. The switch counts and reminder time come straight from the pump record.
/// </summary>
public class OpcPumpReportOutput
{
    /// <summary>
    /// 库区名称
    /// </summary>
    [ExporterHeader(DisplayName = "库区")]
    public string? WhLocName { get; set; }

    /// <summary>
    /// 泵名称
    /// </summary>
    [ExporterHeader(DisplayName = "泵名称")]
    public string? PumpName { get; set; }

    /// <summary>
    /// 泵编号
    /// </summary>
    [ExporterHeader(DisplayName = "泵编号")]
    public string PumpNumber { get; set; }

    /// <summary>
    /// 开关次数
    /// </summary>
    [ExporterHeader(DisplayName = "开关次数")]
    public int RepairCount { get; set; }

    /// <summary>
    /// 维修开关次数
    /// </summary>
    [ExporterHeader(DisplayName = "维修开关次数")]
    public int RepairSwitchCount { get; set; }

    /// <summary>
    /// 维护提醒
    /// </summary>
    [ExporterHeader(DisplayName = "维护提醒")]
    public string RepairInfo { get; set; }

    /// <summary>
    /// 维护提醒时间
    /// </summary>
    [ExporterHeader(DisplayName = "维护提醒时间")]
    public DateTime? BeginRepairTime { get; set; }
}

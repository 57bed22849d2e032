/*
 * Builds the paged valve maintenance report for the OPC UA report API. The input adds tank and
 * valve filters to the base paging input. The service queries valves joined to their tanks,
 * warehouse locations, equipment and valve-type data point settings, and returns each row as an
 * OpcValveReportOutput whose ExporterHeader attributes name the export columns. Only valves that
 * are not forbidden are listed, and each optional filter is a substring match applied only when it
 * is given.
 */
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Linq.Dynamic.Core.Tokenizer;
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.IE.Core;

namespace Lanvirex.Application;
/// <summary>
/// 输入参数
/// </summary>
public class OpcValveReportInput :OpcBasePageInput
{
    /// <summary>
    ///罐编号
    /// </summary>
    public string TankNumber { get; set; }

    /// <summary>
    /// 罐名称
    /// </summary>
    public string TankName { get; set; }

    /// <summary>
    /// 阀门编号
    /// </summary>
    public string ValveNumber { get; set; }

    /// <summary>
    /// 阀门名称
    /// </summary>
    public string ValveName { get; set; }
}


/// <summary>
/// Each row covers one valve and one matching data point setting. The string fields are nullable
/// because every joined table is left joined and may have no match.
/// </summary>
public class OpcValveReportOutput
{
    /// <summary>
    /// Filled from the data setting's Number, not from the valve, so it is null when the valve's
    /// equipment has no valve-type setting.
    /// </summary>
    [ExporterHeader(DisplayName = "点位")]
    public string? Number { get; set; }

    [ExporterHeader(DisplayName = "库区")]
    public string? WhLocName { get; set; }

    [ExporterHeader(DisplayName = "罐编码")]
    public string? TankNumber { get; set; }

    [ExporterHeader(DisplayName = "罐名称")]
    public string? TankName { get; set; }  

    [ExporterHeader(DisplayName = "阀门名称")]
    public string? ValveName { get; set; }   

    [ExporterHeader(DisplayName = "阀门编码")]
    public string? ValveNumber { get; set; } 

    /// <summary>
    /// Filled from BdValve.RepairCount, while the next column comes from BdValve.RepairSwitchCount.
    /// </summary>
    [ExporterHeader(DisplayName = "开关次数")]
    public int RepairCount { get; set; }

    [ExporterHeader(DisplayName = "维修开关次数")]
    public int RepairSwitchCount { get; set; }

    /// <summary>
    /// Text derived from BdValve.IsRepair in PageAsync: true gives 不维护 and false gives 需维护.
    /// </summary>
    [ExporterHeader(DisplayName = "维护提醒")]
    public string? RepairInfo { get; set; }

    [ExporterHeader(DisplayName = "维护提醒时间")]
    public DateTime? BeginRepairTime { get; set; }
}

/// <summary>
/// OPCUA报表
/// </summary>
[ApiDescriptionSettings("OPCUA报表", Name = "OpcValveReport", Order = 100)]
public class OpcValveReportService : OpcReportBase<OpcValveReportInput, OpcValveReportOutput>
{
    /// <summary>
    /// The repository is typed on OpcChangeEvent, and PageAsync switches it to BdValve with Change
    /// before querying.
    /// </summary>
    public OpcValveReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
    {

    }


    public override async Task<SqlSugarPagedList<OpcValveReportOutput>> PageAsync(OpcValveReportInput input)
    {
        // Joins valve t1 to tank t2 by TankId, tank to warehouse location t3, valve to equipment
        // t4 by equal Number, and equipment to its valve-type data setting t5. Because these are
        // left joins, a valve with no tank or setting still appears with null columns, and a valve
        // whose equipment has several valve settings appears once per setting. Each WhereIF adds
        // its Contains condition only for a non-empty filter; for example, ValveNumber "V1" keeps
        // valves whose number contains V1.
        var query = (await Rep.Change<BdValve>().AsQueryable()
        .LeftJoin<BdTank>((t1, t2) => t1.TankId == t2.Id)
                .LeftJoin<BdWhLoc>((t1, t2,t3) => t2.WhLocId == t3.Id)
                .LeftJoin<EngEquipment>((t1, t2, t3,t4) => t1.Number == t4.Number)
                .LeftJoin<OpcDataSetting>((t1, t2, t3, t4,t5) => t5.EquipmentId == t4.Id && t5.DataPointType == DataPointType.Valve)
                .Where((t1, t2, t3, t4,t5) => t1.IsForbid == false)
                .WhereIF(!string.IsNullOrEmpty(input.ValveNumber), (t1, t2, t3, t4, t5) => t1.Number.Contains(input.ValveNumber))
                .WhereIF(!string.IsNullOrEmpty(input.ValveName), (t1, t2, t3, t4, t5) => t1.Name.Contains(input.ValveName))
                .WhereIF(!string.IsNullOrEmpty(input.TankName), (t1, t2, t3, t4, t5) => t2.Name.Contains(input.TankName))
                .WhereIF(!string.IsNullOrEmpty(input.TankNumber), (t1, t2, t3, t4, t5) => t2.Number.Contains(input.TankNumber))
                .Select<OpcValveReportOutput>((t1, t2, t3,t4,t5)=> new OpcValveReportOutput
                {                  
                    Number = t5.Number,
                    WhLocName = t3.Name,
                    TankNumber = t2.Number,
                    TankName = t2.Name,
                    ValveName = t1.Name,
                    ValveNumber = t1.Number,
                    RepairCount = t1.RepairCount,
                    RepairSwitchCount = t1.RepairSwitchCount,
                    RepairInfo = t1.IsRepair ? "不维护" : "需维护",
                    BeginRepairTime = t1.BeginRepairTime
                })
                .ToPagedListAsync(input.Page, input.PageSize));
        return query;
    }
}

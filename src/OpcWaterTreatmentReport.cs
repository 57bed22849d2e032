/*
 * Defines the request and row shapes of the water treatment report. The input adds number and name
 * filters to the base paging input. Each output row carries a unit's conductivities, PH and tank
 * levels, and for the filter bag, filter element and carbon filter the days used, an expiry flag
 * and a reminder text, with ExporterHeader giving each column title for export.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Linq.Dynamic.Core.Tokenizer;
namespace Lanvirex.Application;

/// <summary>
/// 输入参数
/// </summary>
public class OpcWaterTreatmentReportInput : OpcBasePageInput
{
    /// <summary>
    /// 水处理编号
    /// </summary>
    public string WaterTreatmentNumber { get; set; }

    /// <summary>
    /// 水处理名称
    /// </summary>
    public string WaterTreatmentName { get; set; }

}

/// <summary>
/// 输出参数
/// </summary>
public class OpcWaterTreatmentReportOutput
{
    [ExporterHeader(DisplayName = "库区")]
    public string? WhLocName { get; set; }

    [ExporterHeader(DisplayName = "水处理名称")]
    public string? WaterTreatmentName { get; set; }

    [ExporterHeader(DisplayName = "水处理编号")]
    public string? WaterTreatmentNumber { get; set; }

    /// <summary>
    /// The measurement columns are non-nullable decimals, so an unset reading holds 0 rather than
    /// an empty value.
    /// </summary>
    [ExporterHeader(DisplayName = "原水电导率")]
    public decimal RawWaterConductivity { get; set; }

    [ExporterHeader(DisplayName = "一级水电导率")]
    public decimal Level1Conductivity { get; set; }

    [ExporterHeader(DisplayName = "二级水电导率")]
    public decimal Level2Conductivity { get; set; }

    [ExporterHeader(DisplayName = "二级水PH值")]
    public decimal Level2PH { get; set; }

    [ExporterHeader(DisplayName = "原水箱液位")]
    public decimal RawWaterTankLevel { get; set; }

    [ExporterHeader(DisplayName = "超滤水箱液位")]
    public decimal UltrafiltrationTankLevel { get; set; }

    [ExporterHeader(DisplayName = "一级水箱液位")]
    public decimal Level1WaterTankLevel { get; set; }

    [ExporterHeader(DisplayName = "纯水箱液位")]
    public decimal PureWaterTankLevel { get; set; }

    /// <summary>
    /// Each consumable uses the same three columns of used days, expiry flag and reminder text, so
    /// a new consumable needs all three.
    /// </summary>
    [ExporterHeader(DisplayName = "滤袋已使用天数")]
    public int FilterBagUsedDays { get; set; }

    /// <summary>
    /// Holds a bool flag rather than a time, despite its name.
    /// </summary>
    [ExporterHeader(DisplayName = "滤袋使用时间到")]
    public bool FilterBagExpireTime { get; set; }

    [ExporterHeader(DisplayName = "滤袋维护提醒")]
    public string? FilterBagRepairInfo { get; set; }

    [ExporterHeader(DisplayName = "滤芯已使用天数")]
    public int FilterElementUsedDays { get; set; }

    [ExporterHeader(DisplayName = "滤芯使用时间到")]
    public bool FilterElementExpireTime { get; set; }

    [ExporterHeader(DisplayName = "滤芯维护提醒")]
    public string? FilterElementRepairInfo { get; set; }

    [ExporterHeader(DisplayName = "碳芯已使用天数")]
    public int CarbonFilterUsedDays { get; set; }

    [ExporterHeader(DisplayName = "碳芯使用时间到")]
    public bool CarbonFilterExpireTime { get; set; }

    [ExporterHeader(DisplayName = "碳芯维护提醒")]
    public string? CarbonFilterRepairInfo { get; set; }
}

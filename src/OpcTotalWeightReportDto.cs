/*
 * Defines the total-weight report's tank number and name filters and its exported row: location,
 * tank identifiers and summed weight.
 */
using Admin.NET.Core.Service;
using Magicodes.ExporterAndImporter.Core;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using OpcDemo.Report;

namespace Lanvirex.Application;

public class OpcTotalWeightReportInput : OpcBasePageInput
{
    /// <summary>
    /// 罐编码
    /// </summary>
    public string TankNumber { get; set; }

    /// <summary>
    /// 罐名称
    /// </summary>
    public string TankName { get; set; }
}

public class OpcTotalWeightReportOutput
{
    [ExporterHeader(DisplayName = "库区")]
    public string WhLocName { get; set; }

    [ExporterHeader(DisplayName = "罐编码")]
    public string TankNumber { get; set; }

    [ExporterHeader(DisplayName = "罐名称")]
    public string TankName { get; set; }

    /// <summary>
    /// Non-nullable, so a tank with no weight readings exports as 0.
    /// </summary>
    [ExporterHeader(DisplayName = "总存量(T)")]
    public decimal TotalWeight { get; set; }
}

/*
 * Serves reservoir energy chart data through four POST endpoints. Each endpoint first collects the
 * Number of every OpcDataSetting whose DataPointType is 介质消耗. It then passes those numbers and the
 * request to a matching chart builder. Two endpoints return pie data (Labels and Data), and two
 * return stacked per-area series. The ByMonth variants differ only in the builder they call.
 */
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using NewLife;
using NewLife.Collections;
using OpcDemo.Report;
using System.Data.Common;

namespace Lanvirex.Application;
/// <summary>
/// OPC数据汇总/聚合报表Service
/// </summary>
[ApiDescriptionSettings("OPCUA报表", Name = "OpcReservoirEnergyReport", Order = 100)]
public partial class OpcReservoirEnergyReportService : OpcReportBase<OpcReservoirEnergyReportInput, OpcReservoirEnergyReportOutput>
{
    public OpcReservoirEnergyReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
    {
    }

    public override Task<SqlSugarPagedList<OpcReservoirEnergyReportOutput>> PageAsync(OpcReservoirEnergyReportInput input)
    {
        throw new NotImplementedException();
    }

    [HttpPost("getTankWater")]
    public async Task<OpcReservoirEnergyReportOutput> GetTankWater (OpcReservoirEnergyReportInput input)
    {
        // Keeping the types in an array lets Contains act as a set filter. Adding another
        // DataPointType here widens the points fed to the chart.
        DataPointType[] waterStatus = { DataPointType.介质消耗 };

        // Only the Number column is fetched. If no setting matches, the empty list is still passed
        // to GetTankConfig.
        var numbers = await Rep.Change<OpcDataSetting>().AsQueryable().Where(r => waterStatus.Contains(r.DataPointType)).Select(r => r.Number).ToListAsync();
        return await GetTankConfig(input, numbers);
    }

    [HttpPost("getTankWaterByMonth")]
    public async Task<OpcReservoirEnergyReportOutput> GetTankWaterByMonth(OpcReservoirEnergyReportInput input)
    {
        DataPointType[] waterStatus = { DataPointType.介质消耗 };

        var numbers = await Rep.Change<OpcDataSetting>().AsQueryable().Where(r => waterStatus.Contains(r.DataPointType)).Select(r => r.Number).ToListAsync();
        return await GetTankConfigByMonth(input, numbers);
    }

    /// <summary>
    /// Uses the same point selection as GetTankWater but returns stacked series, one Details entry
    /// per storage area, aligned with the Labels axis.
    /// </summary>
    [HttpPost("getStockTankWater")]
    public async Task<OpcStockReservoirEnergyReportOutput> GetStockTankWater(OpcReservoirEnergyReportInput input)
    {
        DataPointType[] waterStatus = { DataPointType.介质消耗 };

        var numbers = await Rep.Change<OpcDataSetting>().AsQueryable().Where(r => waterStatus.Contains(r.DataPointType)).Select(r => r.Number).ToListAsync();
        return await GetStockTankConfig(input, numbers);
    }

    [HttpPost("getStockTankWaterByMonth")]
    public async Task<OpcStockReservoirEnergyReportOutput> GetStockTankWaterByMonth(OpcReservoirEnergyReportInput input)
    {
        DataPointType[] waterStatus = { DataPointType.介质消耗 };

        var numbers = await Rep.Change<OpcDataSetting>().AsQueryable().Where(r => waterStatus.Contains(r.DataPointType)).Select(r => r.Number).ToListAsync();
        return await GetStockTankConfigByMonth(input, numbers);
    }

    /// <summary>
    /// Pairs a point's first and last reading. Difference is computed on each read, so first 120.5
    /// and last 130 give 9.5. If either value is null, Difference is null.
    /// </summary>
    public class DailyDifferenceResult
    {
        public string Number { get; set; }

        public decimal? FirstValue { get; set; }

        public decimal? LastValue { get; set; }

        public decimal? Difference => LastValue - FirstValue;
    }
}

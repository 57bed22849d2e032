/*
 * Builds a paged total-weight report with one row per enabled tank. Tanks are paged in the
 * database first, so Total comes from the tank query alone. Only that page's tanks then get their
 * weight points looked up, each point's newest value loaded across the split tables, and the
 * values summed per row.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using Opc.Ua;
using OpcDemo.Report;
using SqlSugar;
using Mapster;
using System.Data.SqlTypes;
namespace Lanvirex.Application;

/// <summary>
/// OPCUA报表
/// </summary>
[ApiDescriptionSettings("OPCUA报表" , Name = "OpcTotalWeightReport", Order = 100)]
public class OpcTotalWeightReportService : OpcReportBase<OpcTotalWeightReportInput, OpcTotalWeightReportOutput>
{
    /// <summary>
    /// Passes the service provider and change-event repository unchanged to the base report class,
    /// so export comes from OpcReportBase.
    /// </summary>
    public OpcTotalWeightReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
    {

    }

    /// <summary>
    /// 每个酒罐一行：总存量为罐上各称重点位（WeightPV，点位设备所属设备组即酒罐）最新读数之和
    /// </summary>
    public override async Task<SqlSugarPagedList<OpcTotalWeightReportOutput>> PageAsync(OpcTotalWeightReportInput input)
    {
        // Forbidden tanks are excluded, and empty filter strings are ignored. The left join keeps
        // tanks with no location, whose WhLocName is then null, and ordering by number fixes the
        // page order.
        var page = await Rep.Change<BdTank>().AsQueryable()
            .LeftJoin<BdWhLoc>((t, w) => t.WhLocId == w.Id)
            .Where((t, w) => t.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.TankNumber), (t, w) => t.Number.Contains(input.TankNumber))
            .WhereIF(!string.IsNullOrEmpty(input.TankName), (t, w) => t.Name.Contains(input.TankName))
            .OrderBy((t, w) => t.Number)
            .Select((t, w) => new OpcTotalWeightReportOutput { WhLocName = w.Name, TankNumber = t.Number, TankName = t.Name })
            .ToPagedListAsync(input.Page, input.PageSize);
        var items = page.Items.ToList();
        var tankNumbers = items.Select(r => r.TankNumber).ToList();

        // A weight point belongs to a tank when its equipment's group has that tank's number;
        // settings of any other point type are dropped.
        var points = await Rep.Change<OpcDataSetting>().AsQueryable()
            .LeftJoin<EngEquipment>((s, e) => s.EquipmentId == e.Id)
            .LeftJoin<EngEquipment>((s, e, g) => e.EquipmentGroupId == g.Id)
            .Where((s, e, g) => s.DataPointType == DataPointType.WeightPV && tankNumbers.Contains(g.Number))
            .Select((s, e, g) => new { s.Number, TankNumber = g.Number })
            .ToListAsync();
        var numbers = points.Select(p => p.Number).ToList();
        // Every row for these points is read from all split tables, then the newest by CreateTime
        // is kept per point, with a null NumericValue counted as 0.
        var latest = (await Rep.Change<OpcData>().AsQueryable().SplitTable(tabs => tabs).Where(r => numbers.Contains(r.Number)).ToListAsync())
            .GroupBy(r => r.Number)
            .ToDictionary(g => g.Key, g => g.MaxBy(r => r.CreateTime).NumericValue ?? 0);

        // A point without data adds 0, so points reading 1.5 and 2.0 plus one with no data give
        // 3.5, and a tank without weight points gets 0.
        foreach (var item in items)
            item.TotalWeight = points.Where(p => p.TankNumber == item.TankNumber).Sum(p => latest.GetValueOrDefault(p.Number));
        page.Items = items;
        return page;
    }

}

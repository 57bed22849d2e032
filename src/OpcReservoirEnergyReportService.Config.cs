/*
 * The four private wrappers pass a byMonth flag to BuildPie or BuildStack. Both start from
 * GetUsages, which builds the time-axis labels and one usage per point per day, tagged with its
 * label. BuildPie sums those usages per label and per point, taking point names from
 * OpcDataSetting. BuildStack sums them per label within storage areas, which it finds by joining
 * each point's equipment, group, tank and location.
 */
using Lanvirex.Core.Entity.Plc;

namespace Lanvirex.Application;

/// <summary>
/// The chart builders of the energy report: the usage of a consumption point in a period is its last reading of
/// each day less its first (DailyDifferenceResult), summed by day or month, by point (pie) or by storage area (stack).
/// Without a time range the daily charts cover the last 7 days and the monthly ones this year.
/// </summary>
public partial class OpcReservoirEnergyReportService
{
    /// <summary>
    /// Areas take colours by their rank after sorting by name and wrap after eight, so the ninth
    /// area reuses the first colour.
    /// </summary>
    private static readonly string[] Colors = ["#5470C6", "#91CC75", "#FAC858", "#EE6666", "#73C0DE", "#3BA272", "#FC8452", "#9A60B4"];

    private Task<OpcReservoirEnergyReportOutput> GetTankConfig(OpcReservoirEnergyReportInput input, List<string> numbers) => BuildPie(input, numbers, false);

    private Task<OpcReservoirEnergyReportOutput> GetTankConfigByMonth(OpcReservoirEnergyReportInput input, List<string> numbers) => BuildPie(input, numbers, true);

    private Task<OpcStockReservoirEnergyReportOutput> GetStockTankConfig(OpcReservoirEnergyReportInput input, List<string> numbers) => BuildStack(input, numbers, false);

    private Task<OpcStockReservoirEnergyReportOutput> GetStockTankConfigByMonth(OpcReservoirEnergyReportInput input, List<string> numbers) => BuildStack(input, numbers, true);

    /// <summary>按时间的总用量（Labels/Data），按点位的用量饼图（Pie）</summary>
    private async Task<OpcReservoirEnergyReportOutput> BuildPie(OpcReservoirEnergyReportInput input, List<string> numbers, bool byMonth)
    {
        // Labels and usage labels share one LabelOf format, so the per-label sums match them by
        // string equality.
        var (labels, usages) = await GetUsages(input, numbers, byMonth);
        var names = await Rep.Change<OpcDataSetting>().AsQueryable().Where(r => numbers.Contains(r.Number)).ToListAsync();
        // Adds up every day of a point, so each pie slice is that point's total over the whole
        // range.
        var byPoint = usages.GroupBy(u => u.Number).Select(g => new { g.Key, Usage = g.Sum(u => u.Usage) }).ToList();
        // Data holds one sum per label, in label order; a label with no readings sums to 0.
        return new OpcReservoirEnergyReportOutput
        {
            Labels = labels,
            Data = labels.Select(l => usages.Where(u => u.Label == l).Sum(u => u.Usage)).ToList(),
            Pie = new OpcReservoirEnergyReportConfig
            {
                Labels = byPoint.Select(p => names.FirstOrDefault(n => n.Number == p.Key)?.Name ?? p.Key).ToList(),
                Data = byPoint.Select(p => p.Usage).ToList(),
            },
        };
    }

    /// <summary>按库区堆叠的用量：库区取点位设备所属设备组对应酒罐的库位，找不到时为“其他”</summary>
    private async Task<OpcStockReservoirEnergyReportOutput> BuildStack(OpcReservoirEnergyReportInput input, List<string> numbers, bool byMonth)
    {
        var (labels, usages) = await GetUsages(input, numbers, byMonth);
        // The group is a second EngEquipment row, reached through EquipmentGroupId and matched to
        // a tank by number; any missing link leaves WhLocName null.
        var areas = await Rep.Change<OpcDataSetting>().AsQueryable()
            .LeftJoin<EngEquipment>((s, e) => s.EquipmentId == e.Id)
            .LeftJoin<EngEquipment>((s, e, g) => e.EquipmentGroupId == g.Id)
            .LeftJoin<BdTank>((s, e, g, t) => g.Number == t.Number)
            .LeftJoin<BdWhLoc>((s, e, g, t, w) => t.WhLocId == w.Id)
            .Where(s => numbers.Contains(s.Number))
            .Select((s, e, g, t, w) => new { s.Number, WhLocName = w.Name })
            .ToListAsync();
        // If the joins give several rows for one number, the first row's location name is used.
        string AreaOf(string number) => areas.FirstOrDefault(a => a.Number == number)?.WhLocName ?? "其他";

        var details = usages.GroupBy(u => AreaOf(u.Number)).OrderBy(g => g.Key)
            .Select((g, i) => new OpcStockReservoirEnergyReportOutputDetail
            {
                Name = g.Key,
                Data = labels.Select(l => g.Where(u => u.Label == l).Sum(u => u.Usage)).ToList(),
                Color = Colors[i % Colors.Length],
            }).ToList();
        return new OpcStockReservoirEnergyReportOutput { Labels = labels, Details = details };
    }

    /// <summary>时间轴标签（MM-dd 或 yyyy-MM），以及每个点位每天的用量（带所属标签）</summary>
    private async Task<(List<string> Labels, List<(string Number, string Label, decimal Usage)> Usages)> GetUsages(OpcReservoirEnergyReportInput input, List<string> numbers, bool byMonth)
    {
        var now = DateTime.Now;
        // The daily default begins at midnight six days back, so with today included it gives
        // seven labels; the monthly default begins on the first day of the current year.
        var begin = input.CreateTimeBegin ?? (byMonth ? new DateTime(now.Year, 1, 1) : now.Date.AddDays(-6));
        var end = input.CreateTimeEnd ?? now;
        string LabelOf(DateTime d) => byMonth ? d.ToString("yyyy-MM") : d.ToString("MM-dd");

        var labels = new List<string>();
        // A monthly step jumps to the first day of the next month, so a begin in mid-month still
        // gives one label per month; a begin later than the end gives no labels.
        for (var d = begin.Date; d <= end.Date; d = byMonth ? new DateTime(d.Year, d.Month, 1).AddMonths(1) : d.AddDays(1))
            labels.Add(LabelOf(d));

        // Reads every split table of OpcData, then filters with both bounds inclusive.
        var rows = await Rep.Change<OpcData>().AsQueryable().SplitTable(tabs => tabs)
            .Where(r => numbers.Contains(r.Number) && r.CreateTime >= begin && r.CreateTime <= end)
            .ToListAsync();
        // Builds one DailyDifferenceResult per point and calendar day from the Value of that day's
        // earliest and latest rows, and a null Difference counts as 0; by month, days share a
        // yyyy-MM label and the charts add them together.
        var usages = rows.GroupBy(r => (r.Number, r.CreateTime.Date))
            .Select(g => (g.Key.Date, Diff: new DailyDifferenceResult
            {
                Number = g.Key.Number,
                FirstValue = g.MinBy(r => r.CreateTime).Value,
                LastValue = g.MaxBy(r => r.CreateTime).Value,
            }))
            .Select(u => (u.Diff.Number, LabelOf(u.Date), u.Diff.Difference ?? 0))
            .ToList();
        return (labels, usages);
    }
}

/*
 * Serves the weight report with a paged list of tanks that are not forbidden, each with its
 * warehouse location name, and with the recent change events of tank points. A point reaches a
 * tank through two equipment joins: the point's equipment, then that equipment's group, whose
 * number must equal the tank number.
 */
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Application;

/// <summary>
/// The tanks of the weight report and the change events of their points. A point belongs to a tank when its
/// equipment's group has the tank's number (as in the alarm report).
/// </summary>
public partial class OpcWeightReportService
{
    /// <summary>当前页的酒罐（按罐编码、罐名称过滤），带库区名称</summary>
    private Task<SqlSugarPagedList<OpcWeightReportOutput>> _tablePageEXport(OpcWeightReportInput input) =>
        Rep.Change<BdTank>().AsQueryable()
            .LeftJoin<BdWhLoc>((t, w) => t.WhLocId == w.Id)
            .Where((t, w) => t.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.TankNumber), (t, w) => t.Number.Contains(input.TankNumber))
            .WhereIF(!string.IsNullOrEmpty(input.TankName), (t, w) => t.Name.Contains(input.TankName))
            .OrderBy((t, w) => t.Number)
            .Select((t, w) => new OpcWeightReportOutput { WhLocName = w.Name, TankNumber = t.Number, TankName = t.Name })
            .ToPagedListAsync(input.Page, input.PageSize);

    /// <summary>
    /// 酒罐上某类点位（编码含 codes 之一）的变动事件，时间范围为最近 7 天
    /// </summary>
    private async Task<List<(string TankNumber, string DataPointNumber, DateTime Timestamp)>> QueryChangeEventByCodesWithDefaultTimeRangeAsync(
        List<string> codes, DataPointType dataPointType, List<string> tankNumbers)
    {
        // Type and tank are filtered in the database, but code matching runs in memory after
        // ToListAsync; an empty codes list drops every point.
        var points = (await Rep.Change<OpcDataSetting>().AsQueryable()
                .LeftJoin<EngEquipment>((s, e) => s.EquipmentId == e.Id)
                .LeftJoin<EngEquipment>((s, e, g) => e.EquipmentGroupId == g.Id)
                .Where((s, e, g) => s.DataPointType == dataPointType && tankNumbers.Contains(g.Number))
                .Select((s, e, g) => new { s.Number, TankNumber = g.Number })
                .ToListAsync())
            .Where(p => codes.Any(c => p.Number.Contains(c)))
            .ToList();
        var numbers = points.Select(p => p.Number).ToList();

        // The window is seven days back from the server's local time, tested on CreateTime.
        var begin = DateTime.Now.AddDays(-7);
        var events = await Rep.AsQueryable().Where(r => numbers.Contains(r.Number) && r.CreateTime >= begin).ToListAsync();
        // An event number shared by points of two tanks yields one tuple per tank; the time falls
        // back from ChangeTime to CreateTime to DateTime.MinValue.
        return events.SelectMany(ev => points.Where(p => p.Number == ev.Number)
                .Select(p => (p.TankNumber, ev.Number, ev.ChangeTime ?? ev.CreateTime ?? DateTime.MinValue)))
            .ToList();
    }
}

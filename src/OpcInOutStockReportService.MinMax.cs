/*
 * Loads every OpcData reading of the given points within the window, then, in memory, keeps for
 * each point the earliest and the latest reading that has a numeric value.
 */
using Lanvirex.Core.Entity.Plc;

namespace Lanvirex.Application
{
    /// <summary>
    /// The readings of the transfer points over the report's time range, read from the day tables of OpcData.
    /// </summary>
    public partial class OpcInOutStockReportService
    {
        /// <summary>
        /// 每个点位在时间范围内的第一条与最后一条读数（流量计累计值：起始读数与结束读数）；没有读数的点位不返回
        /// </summary>
        private async Task<List<OpcDataMinMaxResult>> GetMinMaxResultsAsync(List<string> numbers, DateTime startTime, DateTime endTime)
        {
            var tableNames = GetSplitTables(startTime, endTime);
            // Both time bounds are inclusive, and all matching rows are loaded before grouping.
            var rows = await Rep.Change<OpcData>().AsQueryable()
                .SplitTable(tabs => tabs.InTableNames(tableNames))
                .Where(r => numbers.Contains(r.Number) && r.CreateTime >= startTime && r.CreateTime <= endTime)
                .ToListAsync();

            // Value is used when set, else StringValue parsed as a decimal; for example, a null
            // Value with StringValue "12.5" gives 12.5, while text that does not parse drops the
            // row.
            return rows
                .Select(r => new { r.Number, r.CreateTime, Reading = r.Value ?? (decimal.TryParse(r.StringValue, out var v) ? v : (decimal?)null) })
                .Where(r => r.Reading.HasValue)
                .GroupBy(r => r.Number)
                .Select(g =>
                {
                    // MinBy and MaxBy keep the first row they meet when two rows share the same
                    // CreateTime.
                    var first = g.MinBy(r => r.CreateTime);
                    var last = g.MaxBy(r => r.CreateTime);
                    return new OpcDataMinMaxResult { Number = g.Key, MinTime = first.CreateTime, MinValue = first.Reading.Value, MaxTime = last.CreateTime, MaxValue = last.Reading.Value };
                })
                .ToList();
        }
    }
}

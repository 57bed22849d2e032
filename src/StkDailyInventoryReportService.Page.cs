/*
 * Builds a paged daily stock report in memory. It reads every non-zero inventory row in the user's
 * warehouses that matches the filters, and reads the out notice lines for those materials from the
 * past seven days. It then groups the stock by material, produce date and warehouse, adds the
 * order totals to each group, and only then cuts out the requested page.
 */
namespace Lanvirex.Application;

public partial class StkDailyInventoryReportService
{
    /// <summary>
    /// 每日库存报表: the stock of each material, produce date and warehouse the user may see, with
    /// the quantities ordered on the out notices of yesterday and of the last seven days.
    /// </summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<StkDailyInventoryReportOutput>> PageAsync(StkDailyInventoryReportOutputInput input)
    {
        var db = _rep.Context.AddWarehouseFilter<StkInventory>(_serviceProvider, u => u.WarehouseId);
        // Qty != 0 drops empty rows but keeps negative stock.
        var stock = await db.Queryable<StkInventory>()
            .LeftJoin<BdMaterial>((i, m) => i.MaterialId == m.Id)
            .LeftJoin<BdWarehouse>((i, m, w) => i.WarehouseId == w.Id)
            .Where((i, m, w) => i.Qty != 0)
            .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialNumber), (i, m, w) => m.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialName), (i, m, w) => m.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrWhiteSpace(input.WarehouseNumber), (i, m, w) => w.Number.Contains(input.WarehouseNumber))
            .WhereIF(!string.IsNullOrWhiteSpace(input.WarehouseName), (i, m, w) => w.Name.Contains(input.WarehouseName))
            .Select((i, m, w) => new { i.Id, i.MaterialId, MaterialNumber = m.Number, MaterialName = m.Name, i.ProduceDate, i.WarehouseId, WarehouseNumber = w.Number, WarehouseName = w.Name, i.Qty })
            .ToListAsync();

        var today = DateTime.Today;
        var materialIds = stock.Select(u => u.MaterialId).Distinct().ToList();
        // Only materials already in stock are fetched. If today is day D, the window runs from the
        // start of D−7 up to but not including D, that is, the seven days before today; cancelled
        // notices are left out.
        var orders = await db.Queryable<StkOutNoticeEntry>()
            .LeftJoin<StkOutNotice>((e, n) => e.Id == n.Id)
            .Where((e, n) => materialIds.Contains(e.MaterialId) && n.Date >= today.AddDays(-7) && n.Date < today && n.IsCancel == false)
            .Select((e, n) => new { e.MaterialId, n.WarehouseId, n.Date, e.Qty })
            .ToListAsync();

        // Inventory rows that share material, produce date and warehouse merge into one report
        // row, with their quantities summed.
        var rows = stock.GroupBy(u => new { u.MaterialId, u.MaterialNumber, u.MaterialName, u.ProduceDate, u.WarehouseId, u.WarehouseNumber, u.WarehouseName })
            .OrderBy(g => g.Key.MaterialNumber).ThenBy(g => g.Key.WarehouseNumber).ThenBy(g => g.Key.ProduceDate)
            .Select(g =>
            {
                // Orders match on material and warehouse only, so every produce-date row of the
                // same pair shows the same order totals.
                var ordered = orders.Where(o => o.MaterialId == g.Key.MaterialId && o.WarehouseId == g.Key.WarehouseId).ToList();
                var sevenDayQty = ordered.Sum(o => o.Qty);
                // Id is the smallest inventory id in the group. Yesterday's quantity is the part
                // of the window dated on or after D−1. The average always divides by seven, so 35
                // ordered over the window gives 5, even if all of it fell on one day.
                return new StkDailyInventoryReportOutput
                {
                    Id = g.Min(u => u.Id),
                    MaterialId = g.Key.MaterialId,
                    MaterialNumber = g.Key.MaterialNumber,
                    MaterialName = g.Key.MaterialName,
                    ProduceDate = g.Key.ProduceDate,
                    WarehouseId = g.Key.WarehouseId,
                    WarehouseNumber = g.Key.WarehouseNumber,
                    WarehouseName = g.Key.WarehouseName,
                    Qty = g.Sum(u => u.Qty),
                    YestOrderQty = ordered.Where(o => o.Date >= today.AddDays(-1)).Sum(o => o.Qty),
                    SevenDayOrderQty = sevenDayQty,
                    SevenDayAvgQty = Math.Round(sevenDayQty / 7, 2),
                };
            }).ToList();

        // Pages are 1-based. Example: 45 rows with PageSize 20 give 3 pages, and page 3 skips 40
        // rows and returns the last 5.
        var totalPages = (int)Math.Ceiling(rows.Count / (double)input.PageSize);
        return new SqlSugarPagedList<StkDailyInventoryReportOutput>
        {
            Page = input.Page,
            PageSize = input.PageSize,
            Total = rows.Count,
            TotalPages = totalPages,
            Items = rows.Skip((input.Page - 1) * input.PageSize).Take(input.PageSize).ToList(),
            HasPrevPage = input.Page > 1,
            HasNextPage = input.Page < totalPages,
        };
    }
}

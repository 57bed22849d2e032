/*
 * Builds the turnover-days report in memory. Approved in-stock and out-stock entry lines in the
 * date range are loaded into the shared Line shape, then grouped by material, owner, warehouse and
 * customer. Each group is matched to its master data by id, and the rows are then filtered by the
 * text criteria, sorted and paged. Only the status and date filters run in the database.
 */
namespace Lanvirex.Application;

public partial class StkTurnoverDaysReportService
{
    /// <summary>
    /// 周转天数报表: per material, owner, warehouse and customer, the audited in-stock quantity and
    /// the audited out-stock quantity in the date range, the first in and last out dates, the days
    /// between them and the share shipped.
    /// </summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<StkTurnoverDaysReportOutput>> PageAsync(StkTurnoverDaysReportInput input)
    {
        // Warehouse filters are registered on the context for both bill header types, so the
        // headers joined in the two queries below pass through them.
        var db = _rep.Context.AddWarehouseFilter<StkInStock>(_serviceProvider, u => u.WarehouseId)
            .AddWarehouseFilter<StkOutStock>(_serviceProvider, u => u.WarehouseId);
        // The end date moves to midnight of the next day and is compared with <, so bills at any
        // time on the end day count: an end of 15:00 on the 31st becomes 00:00 on the 1st.
        var dateEnd = input.BillDateEnd?.Date.AddDays(1);
        // The WHERE on the header status also drops any entry whose left join found no header. Qty
        // is net of returned quantity, and a bill without a customer gets CustomerId 0.
        var inbound = await db.Queryable<StkInStockEntry>()
            .LeftJoin<StkInStock>((e, b) => e.Id == b.Id)
            .Where((e, b) => b.DocumentStatus == DocumentStatus.Approved)
            .WhereIF(input.BillDateBegin != null, (e, b) => b.Date >= input.BillDateBegin)
            .WhereIF(dateEnd != null, (e, b) => b.Date < dateEnd)
            .Select((e, b) => new Line { Id = e.EntryId, MaterialId = e.MaterialId, OwnerId = e.OwnerId, WarehouseId = b.WarehouseId, CustomerId = b.CustomerId ?? 0, Date = b.Date, ProduceDate = e.ProduceDate, Qty = e.Qty - e.ReturnQty })
            .ToListAsync();
        // Out-stock lines follow the same status, date and net-quantity rules as the in-stock
        // lines, so both lists can be concatenated and grouped together.
        var outbound = await db.Queryable<StkOutStockEntry>()
            .LeftJoin<StkOutStock>((e, b) => e.Id == b.Id)
            .Where((e, b) => b.DocumentStatus == DocumentStatus.Approved)
            .WhereIF(input.BillDateBegin != null, (e, b) => b.Date >= input.BillDateBegin)
            .WhereIF(dateEnd != null, (e, b) => b.Date < dateEnd)
            .Select((e, b) => new Line { Id = e.EntryId, MaterialId = e.MaterialId, OwnerId = e.OwnerId, WarehouseId = b.WarehouseId, CustomerId = b.CustomerId ?? 0, Date = b.Date, ProduceDate = e.ProduceDate, Qty = e.Qty - e.ReturnQty })
            .ToListAsync();

        var materialIds = inbound.Concat(outbound).Select(u => u.MaterialId).Distinct().ToList();
        var materials = await db.Queryable<BdMaterial>().Where(u => materialIds.Contains(u.Id)).ToListAsync();
        var owners = await db.Queryable<BdOwner>().ToListAsync();
        var warehouses = await db.Queryable<BdWarehouse>().ToListAsync();
        var customers = await db.Queryable<BdCustomer>().ToListAsync();

        // There is one row per key seen in either list. A key found only on the out side still
        // yields a row, with inbound quantity 0, no inbound time and no shipment rate. Each group
        // mixes both sides, so the in and out lines of the key are picked again from their own
        // lists.
        var rows = inbound.Concat(outbound).GroupBy(u => new { u.MaterialId, u.OwnerId, u.WarehouseId, u.CustomerId }).Select(g =>
        {
            var ins = inbound.Where(u => u.MaterialId == g.Key.MaterialId && u.OwnerId == g.Key.OwnerId && u.WarehouseId == g.Key.WarehouseId && u.CustomerId == g.Key.CustomerId).ToList();
            var outs = outbound.Where(u => u.MaterialId == g.Key.MaterialId && u.OwnerId == g.Key.OwnerId && u.WarehouseId == g.Key.WarehouseId && u.CustomerId == g.Key.CustomerId).ToList();
            var material = materials.FirstOrDefault(u => u.Id == g.Key.MaterialId);
            var owner = owners.FirstOrDefault(u => u.Id == g.Key.OwnerId);
            var warehouse = warehouses.FirstOrDefault(u => u.Id == g.Key.WarehouseId);
            var customer = customers.FirstOrDefault(u => u.Id == g.Key.CustomerId);
            // Id is the smallest entry id of the group. InboundTime is the first inbound bill date
            // and OutboundTime the last outbound one, each null when that side is empty.
            // ProduceDate is the earliest produce date of either side, with nulls ignored.
            var row = new StkTurnoverDaysReportOutput
            {
                Id = g.Min(u => u.Id),
                MaterialId = g.Key.MaterialId,
                MaterialNumber = material?.Number,
                MaterialName = material?.Name,
                OwnerId = g.Key.OwnerId,
                OwnerNumber = owner?.Number,
                OwnerName = owner?.Name,
                WarehouseId = g.Key.WarehouseId,
                WarehouseNumber = warehouse?.Number,
                WarehouseName = warehouse?.Name,
                CustomerId = g.Key.CustomerId,
                CustomerNumber = customer?.Number,
                CustomerName = customer?.Name,
                InboundQuantity = ins.Sum(u => u.Qty),
                OutboundOrder = outs.Sum(u => u.Qty),
                InboundTime = ins.Count > 0 ? ins.Min(u => u.Date) : null,
                OutboundTime = outs.Count > 0 ? outs.Max(u => u.Date) : null,
                ProduceDate = ins.Concat(outs).Min(u => u.ProduceDate),
            };
            // Whole calendar days between first in and last out, with times of day dropped: in at
            // 18:00 on the 3rd and out at 08:00 on the 10th give 7.
            if (row.InboundTime != null && row.OutboundTime != null)
                row.TurnoverDays = (decimal)(row.OutboundTime.Value.Date - row.InboundTime.Value.Date).TotalDays;
            // Outbound over inbound as a percentage with two decimals, e.g. 30 out of 40 in gives
            // "75.00%"; with zero inbound the rate stays unset.
            if (row.InboundQuantity != 0)
                row.ShipmentRate = (row.OutboundOrder / row.InboundQuantity).ToString("0.00%");
            return row;
        })
        .Where(u => string.IsNullOrWhiteSpace(input.WarehouseNumber) || (u.WarehouseNumber ?? "").Contains(input.WarehouseNumber))
        .Where(u => string.IsNullOrWhiteSpace(input.WarehouseName) || (u.WarehouseName ?? "").Contains(input.WarehouseName))
        .Where(u => string.IsNullOrWhiteSpace(input.CustomerNumber) || (u.CustomerNumber ?? "").Contains(input.CustomerNumber))
        .Where(u => string.IsNullOrWhiteSpace(input.CustomerName) || (u.CustomerName ?? "").Contains(input.CustomerName))
        .Where(u => string.IsNullOrWhiteSpace(input.MaterialNumber) || (u.MaterialNumber ?? "").Contains(input.MaterialNumber))
        .Where(u => string.IsNullOrWhiteSpace(input.MaterialName) || (u.MaterialName ?? "").Contains(input.MaterialName))
        .OrderBy(u => u.MaterialNumber).ThenBy(u => u.WarehouseNumber).ToList();

        // A row whose master data was not found has a null number and name, which the text filters
        // treat as empty, so any set criterion drops it. Page count rounds up: 45 rows at 20 per
        // page give 3.
        var totalPages = (int)Math.Ceiling(rows.Count / (double)input.PageSize);
        // Page 3 of 45 rows at 20 per page skips 40 and returns the last 5, with HasNextPage
        // false.
        return new SqlSugarPagedList<StkTurnoverDaysReportOutput>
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

    /// <summary>
    /// Common shape of in and out entry lines. Id is the entry id, Date the bill date and Qty net
    /// of returns.
    /// </summary>
    private class Line
    {
        public long Id { get; set; }
        public long MaterialId { get; set; }
        public long OwnerId { get; set; }
        public long WarehouseId { get; set; }
        public long CustomerId { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? ProduceDate { get; set; }
        public decimal Qty { get; set; }
    }
}

/*
 * Builds the shortage report in three steps. First, one joined query loads every open task entry
 * that matches the filters. Second, two more queries fetch each task's warehouse and the stock
 * summed per material and warehouse. Third, the rows are filtered to shortages, ordered and paged
 * in memory. Because paging comes after the shortage filter, each call reads every matching entry,
 * and the page total counts only the shortage rows.
 */
namespace Lanvirex.Application
{
    public partial class ProjInventoryShortageReportService
    {
        /// <summary>
        /// 缺料报表: 未完成、未手动关闭的任务单明细（剩余执行数量 > 0），库存数量为该物料在任务仓库的现存量；
        /// 只列库存不足（库存数量 &lt; 剩余执行数量）的行，数量为剩余执行数量
        /// </summary>
        [HttpPost("page")]
        public async Task<SqlSugarPagedList<ProjInventoryShortageReportOutput>> PageAsync(ProjInventoryShortageReportInput input)
        {
            // Task header t1 and entry t2 are joined on Id, so an entry's Id holds its header's
            // key, and the output Id is the task Id rather than an entry key. Material is an inner
            // join, so an entry must have a material. Unit, warehouse, area, location and product
            // material are left joins, so a missing one only leaves its columns null.
            var rows = await Rep.AsQueryable()
                .InnerJoin<StkTaskEntry>((t1, t2) => t1.Id == t2.Id)
                .InnerJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
                .LeftJoin<BdUnit>((t1, t2, t3, t4) => t2.UnitId == t4.Id)
                .LeftJoin<BdWarehouse>((t1, t2, t3, t4, t5) => t1.WarehouseId == t5.Id)
                .LeftJoin<BdWhArea>((t1, t2, t3, t4, t5, t6) => t2.SrcWhAreaId == t6.Id)
                .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5, t6, t7) => t2.SrcWhLocId == t7.Id)
                .LeftJoin<BdMaterial>((t1, t2, t3, t4, t5, t6, t7, t8) => t1.ProductMaterialId == t8.Id)
                .Where((t1, t2, t3, t4, t5, t6, t7, t8) => t1.Status != StkTaskStatus.Finished && t1.IsCancel == false && t2.EntryStatus != StkTaskEntryStatus.ManualClosed && t2.RemainExecQty > 0)
                .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.SrcBillNo.Contains(input.BillNo))
                .WhereIF(!string.IsNullOrEmpty(input.WorkBillNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.WorkBillNo.Contains(input.WorkBillNo))
                .WhereIF(!string.IsNullOrEmpty(input.BillType), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.SrcBillType == input.BillType)
                .WhereIF(!string.IsNullOrEmpty(input.WorkGroup), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.WorkGroup == input.WorkGroup)
                .WhereIF(!string.IsNullOrEmpty(input.ProductMaterialNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t8.Number.Contains(input.ProductMaterialNumber))
                .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t3.Number.Contains(input.MaterialNumber))
                .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t1, t2, t3, t4, t5, t6, t7, t8) => t2.BatchNo.Contains(input.BatchNo))
                .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t5.Number.Contains(input.WarehouseNumber))
                .WhereIF(!string.IsNullOrEmpty(input.WhLocNumber), (t1, t2, t3, t4, t5, t6, t7, t8) => t7.Number.Contains(input.WhLocNumber))
                .WhereIF(input.DateBegin.HasValue, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Date >= input.DateBegin)
                .WhereIF(input.DateEnd.HasValue, (t1, t2, t3, t4, t5, t6, t7, t8) => t1.Date <= input.DateEnd)
                .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), (t1, t2, t3, t4, t5, t6, t7, t8) => t1.CreateUserName.Contains(input.CreateUserName))
                .Select((t1, t2, t3, t4, t5, t6, t7, t8) => new ProjInventoryShortageReportOutput
                {
                    Id = t1.Id,
                    Bill = t1.SrcBillNo,
                    BillType = t1.SrcBillType,
                    WorkGroup = t1.WorkGroup,
                    MaterialId = t3.Id,
                    MaterialNumber = t3.Number,
                    MaterialName = t3.Name,
                    BatchNo = t2.BatchNo,
                    Qty = t2.RemainExecQty,
                    UnitId = t2.UnitId,
                    UnitNumber = t4.Number,
                    UnitName = t4.Name,
                    WhAreaNumber = t6.Number,
                    WhAreaName = t6.Name,
                    WhLocNumber = t7.Number,
                    WhLocName = t7.Name,
                })
                .ToListAsync();

            // The projection does not carry the warehouse, so it is read again by task Id. A task
            // with several entries appears only once in this key list.
            var taskIds = rows.Select(u => u.Id).Distinct().ToList();
            // The keys come from rows already read, so every row's Id has an entry for the lookup
            // inside the loop below.
            var warehouseIds = (await Rep.AsQueryable().Where(u => taskIds.Contains(u.Id)).Select(u => new { u.Id, u.WarehouseId }).ToListAsync())
                .ToDictionary(u => u.Id, u => u.WarehouseId);
            // Each material is listed once, however many task entries use it.
            var materialIds = rows.Select(u => u.MaterialId).Distinct().ToList();
            // Stock is summed per material and warehouse across all warehouses, not just the task
            // warehouses. Each row picks its own warehouse in the loop.
            var stocks = await Rep.Context.Queryable<StkInventory>()
                .Where(u => materialIds.Contains(u.MaterialId))
                .GroupBy(u => new { u.MaterialId, u.WarehouseId })
                .Select(u => new { u.MaterialId, u.WarehouseId, Qty = SqlFunc.AggregateSum(u.Qty) })
                .ToListAsync();
            var result = new List<ProjInventoryShortageReportOutput>();
            foreach (var row in rows)
            {
                // If a material has no stock row in the task's warehouse, the sum is 0. Example:
                // remaining quantity 10 with stock rows 3 and 4 in that warehouse gives
                // InventoryQty 7, so the row is kept.
                row.InventoryQty = stocks.Where(u => u.MaterialId == row.MaterialId && u.WarehouseId == warehouseIds[row.Id]).Sum(u => u.Qty);
                // Equal quantities, such as 10 in stock against 10 remaining, are not a shortage,
                // so the row is dropped.
                if (row.InventoryQty < row.Qty) result.Add(row);
            }
            // Ordering and paging run on the in-memory list, so page numbers count shortage rows
            // only.
            return result.OrderBy(u => u.Bill).ThenBy(u => u.MaterialNumber).ToPagedList(input.Page, input.PageSize);
        }
    }
}

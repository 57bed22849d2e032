/*
 * Builds the 1D1 supplier inventory report. It queries in-stock barcodes with positive quantity in
 * areas whose external code is 1D1, joins material, supplier, warehouse and location names, then
 * groups, sums, sorts and pages in memory.
 */
namespace Lanvirex.Application
{
    public partial class Proj1D1InventorySupplierReportService
    {
        /// <summary>
        /// 1D1库存供应商报表: 外部编码为 1D1 的库区中在库的条码，按供应商、物料、批次、库位、来源单号汇总数量
        /// </summary>
        [HttpPost("page")]
        public async Task<SqlSugarPagedList<Proj1D1InventorySupplierReportOutput>> PageAsync(Proj1D1InventorySupplierReportInput input)
        {
            // Material and area are inner joins, so barcodes lacking either drop out. Supplier,
            // warehouse and location are left joins, so their names can be null. Each optional
            // filter is a substring match that is skipped when its input is empty. Once set, a
            // filter on a left-joined table also excludes barcodes with no matching row.
            var query = Rep.AsQueryable()
                .InnerJoin<BdMaterial>((t1, t2) => t1.MaterialId == t2.Id)
                .InnerJoin<BdWhArea>((t1, t2, t3) => t1.WhAreaId == t3.Id)
                .LeftJoin<BdSupplier>((t1, t2, t3, t4) => t1.SupplierId == t4.Id)
                .LeftJoin<BdWarehouse>((t1, t2, t3, t4, t5) => t1.WarehouseId == t5.Id)
                .LeftJoin<BdWhLoc>((t1, t2, t3, t4, t5, t6) => t1.WhLocId == t6.Id)
                .Where((t1, t2, t3, t4, t5, t6) => t3.EsNumber == "1D1" && t1.Status == BdBarcodeStatus.Stock && t1.Qty > 0)
                .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t1, t2, t3, t4, t5, t6) => t4.Name.Contains(input.SupplierName))
                .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t1, t2, t3, t4, t5, t6) => t4.Number.Contains(input.SupplierNumber))
                .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2, t3, t4, t5, t6) => t2.Number.Contains(input.MaterialNumber))
                .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2, t3, t4, t5, t6) => t2.Name.Contains(input.MaterialName))
                .WhereIF(!string.IsNullOrEmpty(input.WarehouseNumber), (t1, t2, t3, t4, t5, t6) => t5.Number.Contains(input.WarehouseNumber))
                .WhereIF(!string.IsNullOrEmpty(input.WhAreaNumber), (t1, t2, t3, t4, t5, t6) => t3.Number.Contains(input.WhAreaNumber))
                .WhereIF(!string.IsNullOrEmpty(input.WhLocNumber), (t1, t2, t3, t4, t5, t6) => t6.Number.Contains(input.WhLocNumber))
                .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo), (t1, t2, t3, t4, t5, t6) => t1.SrcBillNo.Contains(input.SourceBillNo))
                .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t1, t2, t3, t4, t5, t6) => t1.BatchNo.Contains(input.BatchNo))
                .Select((t1, t2, t3, t4, t5, t6) => new Proj1D1InventorySupplierReportOutput
                {
                    SupplierName = t4.Name,
                    SupplierNumber = t4.Number,
                    MaterialName = t2.Name,
                    MaterialNumber = t2.Number,
                    BatchNo = t1.BatchNo,
                    Qty = t1.Qty,
                    WarehourseName = t5.Name,
                    WhAreaName = t3.Name,
                    WhLocName = t6.Name,
                    SourceBillNo = t1.SrcBillNo,
                });
            // All matching rows are read before grouping, so paging cuts the grouped result in
            // memory. The key uses the supplier and material numbers, the batch, the source bill
            // and the warehouse, area and location names.
            var rows = (await query.ToListAsync())
                .GroupBy(u => (u.SupplierNumber, u.MaterialNumber, u.BatchNo, u.WarehourseName, u.WhAreaName, u.WhLocName, u.SourceBillNo))
                .Select(g =>
                {
                    // The first row of a group supplies every descriptive field, and only Qty is
                    // replaced.
                    var row = g.First();
                    // Example: two barcodes with the same key and quantities 5 and 3 become one
                    // row with 8.
                    row.Qty = g.Sum(u => u.Qty);
                    return row;
                })
                .OrderBy(u => u.SupplierNumber).ThenBy(u => u.MaterialNumber).ThenBy(u => u.BatchNo);
            // Page and PageSize apply to the sorted, grouped rows, ordered by supplier number,
            // material number and then batch.
            return rows.ToPagedList(input.Page, input.PageSize);
        }
    }
}

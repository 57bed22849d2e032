/*
 * Returns one row per barcode entry of a transfer bill, ordered by bill number and paged. Each row
 * carries its material, the supplier stored on the barcode, and the destination area of the
 * related transfer entry. Filtering, ordering and paging all run inside the database query.
 */
namespace Lanvirex.Application;

public partial class ProjPrisalorTransferReportService
{
    /// <summary>
    /// 调拨条码推送报表: 调拨单的条码明细与其推送数量；供应商取自条码，库区为调拨明细的调入库区
    /// </summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<ProjPrisalorTransferReportOutput>> PageAsync(ProjPrisalorTransferReportInput input)
    {
        // The header and barcode entry are matched on Id. Only the material join is inner, so a
        // barcode entry whose material is not found is dropped. A missing barcode, supplier,
        // transfer entry or area just leaves those columns null. RelEntryId is matched against the
        // transfer entry's EntryId, not its Id. IsPush filters only when a value is given.
        return await Rep.AsQueryable()
            .InnerJoin<StkTransferBarcodeEntry>((t1, t2) => t1.Id == t2.Id)
            .InnerJoin<BdMaterial>((t1, t2, t3) => t2.MaterialId == t3.Id)
            .LeftJoin<BdBarcode>((t1, t2, t3, t4) => t2.BarcodeId == t4.Id)
            .LeftJoin<BdSupplier>((t1, t2, t3, t4, t5) => t4.SupplierId == t5.Id)
            .LeftJoin<StkTransferEntry>((t1, t2, t3, t4, t5, t6) => t2.RelEntryId == t6.EntryId)
            .LeftJoin<BdWhArea>((t1, t2, t3, t4, t5, t6, t7) => t6.DestWhAreaId == t7.Id)
            .WhereIF(!string.IsNullOrEmpty(input.OrderNo), (t1, t2, t3, t4, t5, t6, t7) => t1.BillNo.Contains(input.OrderNo))
            .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), (t1, t2, t3, t4, t5, t6, t7) => t5.Number.Contains(input.SupplierNumber))
            .WhereIF(!string.IsNullOrEmpty(input.SupplierName), (t1, t2, t3, t4, t5, t6, t7) => t5.Name.Contains(input.SupplierName))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (t1, t2, t3, t4, t5, t6, t7) => t3.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t1, t2, t3, t4, t5, t6, t7) => t3.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.WhAreName), (t1, t2, t3, t4, t5, t6, t7) => t7.Name.Contains(input.WhAreName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t1, t2, t3, t4, t5, t6, t7) => t2.BatchNo.Contains(input.BatchNo))
            .WhereIF(input.IsPush.HasValue, (t1, t2, t3, t4, t5, t6, t7) => t2.IsPush == input.IsPush)
            .OrderBy((t1, t2, t3, t4, t5, t6, t7) => t1.BillNo)
            .Select((t1, t2, t3, t4, t5, t6, t7) => new ProjPrisalorTransferReportOutput
            {
                Id = t1.Id,
                OrderNo = t1.BillNo,
                Seq = t2.Seq,
                MaterialId = t3.Id,
                MaterialNumber = t3.Number,
                MaterialName = t3.Name,
                SupplierNumber = t5.Number,
                SupplierName = t5.Name,
                WhAreaName = t7.Name,
                BatchNo = t2.BatchNo,
                Qty = t2.Qty,
                PushQty = t2.PushQty,
                IsPush = t2.IsPush,
            })
            .ToPagedListAsync(input.Page, input.PageSize);
    }
}

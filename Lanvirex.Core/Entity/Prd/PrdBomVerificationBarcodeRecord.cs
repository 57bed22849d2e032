/*
 * One scanned barcode counted in a BOM check. It ties the barcode and quantity to the header, the
 * entry and the PrdMi through plain id columns with no navigation.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>物料核对扫描的条码</summary>
[SugarTable(null, "物料核对条码记录")]
public class PrdBomVerificationBarcodeRecord : EntityTenant
{
    public long BomVerificationId { get; set; }
    public long PrdBomVerificationEntryId { get; set; }
    public long PrdMiId { get; set; }
    public long BarcodeId { get; set; }
    public decimal Qty { get; set; }
    public long OpUserId { get; set; }
    public DateTime VerificationTime { get; set; }
}

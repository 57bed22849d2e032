/*
 * One part barcode scanned under a parts check record, with operator, time and quantity. It loads
 * as an entry through PrdPartsVerificationRecord.Entries.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity.Prd;

/// <summary>配件核对记录的配件条码</summary>
[SugarTable(null, "配件核对条码")]
public class PrdPartsVerificationBarcodeRecord : EntryEntityBase
{
    public long BarcodeId { get; set; }
    public long OpUserId { get; set; }
    public DateTime VerificationTime { get; set; }
    public decimal Qty { get; set; }
}

/*
 * Pairs a scanned barcode with the key, id, number, entry id and entry sequence of the target bill
 * it is written back to, on top of the shared detail fields.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 提交后回写到条码的目标单据信息
/// </summary>
public class PdaBarcodeInfo : PdaDetailBase
{
    public PdaBarcode PdaBarcode { get; set; }
    public string TargetBillKey { get; set; }
    public string TargetBillId { get; set; }
    public string TargetBillEntryId { get; set; }
    public string TargetBillNo { get; set; }
    public string TargetBillEntrySeq { get; set; }
}

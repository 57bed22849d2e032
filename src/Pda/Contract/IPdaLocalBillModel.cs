/*
 * Contract for local bill models that take scanned barcodes. CheckMatchingQty tests a barcode
 * against the bill's details without changing the bill, and ScanBarcode records the barcode; both
 * accept an optional quantity override and an optional list of scan details.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.LocalBill;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 本地单据模型(扫码业务经它匹配和扫描条码)
/// </summary>
public interface IPdaLocalBillModel : IPdaModel
{
    PdaLocalBillModelConfig Config { get; set; }

    /// <summary>检查条码能否匹配明细(不改变单据)</summary>
    PdaLocalBillMatchingInfo CheckMatchingQty(long tranId, PdaLocalBillBarcode inPutPdaBarcode, decimal? modifyQty = null, List<PdaLocalBillScanDetail> scanDetails = null);

    /// <summary>扫描条码并匹配明细</summary>
    void ScanBarcode(long tranId, BdBarcode barcode, decimal? modifyQty = null, Dictionary<string, object> properties = null, List<PdaLocalBillScanDetail> scanDetails = null);
}

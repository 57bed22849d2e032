/*
 * Declares a barcode status check that takes a transaction id, the local-bill scan arguments and a
 * barcode.
 */
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Scan.LocalBill.Proj;

public class PdaLocalBillCheckStatusService
{
    public void CheckBarcodeStatus(long tranId, PdaLocalBillScanBarcodeArgs args, object barcode) => throw new NotImplementedException();
}

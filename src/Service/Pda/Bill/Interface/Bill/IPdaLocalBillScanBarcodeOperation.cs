/*
 * Scan barcode operation whose Key defaults to the runtime name of the implementing type.
 */
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public interface IPdaLocalBillScanBarcodeOperation
{
    /// <summary>业务 Key(类型名)</summary>
    string Key => GetType().Name;

    void Operation(PdaLocalBillScanBarcodeArgs args);
}

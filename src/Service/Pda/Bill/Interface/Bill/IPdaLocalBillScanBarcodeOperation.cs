using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public interface IPdaLocalBillScanBarcodeOperation
{
    void Operation(PdaLocalBillScanBarcodeArgs args);
}

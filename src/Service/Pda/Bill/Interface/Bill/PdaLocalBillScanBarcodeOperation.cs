using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class PdaLocalBillScanBarcodeOperation
{
    public PdaLocalBillScanBarcodeOperation(ServiceProvider serviceProvider) { }
}

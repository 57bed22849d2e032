using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Pda.Scan.LocalBill;

public class PdaLocalBillScanSourceBillOperation
{
    public PdaLocalBillScanSourceBillOperation(ServiceProvider serviceProvider) { }
}

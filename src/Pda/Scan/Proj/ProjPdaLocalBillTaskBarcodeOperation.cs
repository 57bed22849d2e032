using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.Pda.Scan.Proj;

public class ProjPdaLocalBillTaskBarcodeOperation
{
    public ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider serviceProvider) { }
    public void Operation(object arg1) => throw new NotImplementedException();
}

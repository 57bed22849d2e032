namespace Lanvirex.Application.Pda.Contract;

public class PdaLocalBillScanBarcodeOperationBase
{
    public virtual void Operation(PdaLocalBillScanBarcodeArgs args) => throw new NotImplementedException();
    public PdaLocalBillScanBarcodeOperationBase(IServiceProvider serviceProvider) { }
    protected IServiceProvider _serviceProvider { get; set; }
    public PdaLocalBillScanBarcodeOperationBase() { }
    protected string PdaStkStockType { get; set; }
}

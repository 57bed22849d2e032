namespace Lanvirex.Application.Pda.Contract;

public class PdaScanBarcodeOperationBase
{
    public virtual void Operation(PdaScanBarcodeArgs args) => throw new NotImplementedException();
    public PdaScanBarcodeOperationBase(IServiceProvider serviceProvider) { }
    protected IServiceProvider _serviceProvider { get; set; }
    protected string BarOpType { get; set; }
    public PdaScanBarcodeOperationBase() { }
}

/*
 * Base for scan operations of local bills; it adds nothing to the shared scan operation base
 * except its constructor.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 本地单据的扫码业务基类
/// </summary>
public abstract class PdaLocalBillScanBarcodeOperationBase : PdaScanBarcodeOperationBase
{
    protected PdaLocalBillScanBarcodeOperationBase(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

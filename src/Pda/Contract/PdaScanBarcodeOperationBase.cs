/*
 * Base for scan operations that serve both the bill and the local-bill scan interfaces. Both
 * Operation overloads do nothing by default, so a subclass overrides only the one for its kind of
 * bill, and Key defaults to the runtime type name.
 */
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 扫码业务基类: 单据扫码时按顺序调用, 处理了扫描内容时设置 args.IsResult;
/// 单据模型调用 Operation(PdaScanBarcodeArgs), 本地单据模型调用 Operation(PdaLocalBillScanBarcodeArgs)
/// </summary>
public abstract class PdaScanBarcodeOperationBase : IPdaScanBarcodeOperation, IPdaLocalBillScanBarcodeOperation, ITransient
{
    protected PdaScanBarcodeOperationBase(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    protected IServiceProvider _serviceProvider { get; set; }

    protected IServiceProvider ServiceProvider => _serviceProvider;

    /// <summary>业务 Key(类型名)</summary>
    public virtual string Key => GetType().Name;

    public virtual void Operation(PdaScanBarcodeArgs args)
    {
    }

    public virtual void Operation(PdaLocalBillScanBarcodeArgs args)
    {
    }
}

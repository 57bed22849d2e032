using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

/// <summary>
/// 扫码业务: 单据扫码时按顺序调用, 处理了扫描内容的业务设置 args.IsResult
/// </summary>
public interface IPdaScanBarcodeOperation
{
    string Key { get; }

    void Operation(PdaScanBarcodeArgs args);
}

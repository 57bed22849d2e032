namespace Lanvirex.Application.Pda.Enum;

/// <summary>
/// 扫码时仓库的取法
/// </summary>
public enum FirstStockType
{
    /// <summary>不选仓库: 出库等单据的条码保留自己的仓库, 入库单据取源单行的仓库</summary>
    NoStock,

    /// <summary>先选仓库: 扫码前必须选择仓库, 条码取所选仓库</summary>
    Select,

    /// <summary>可选仓库: 选了仓库时取所选仓库, 否则取条码的仓库</summary>
    SelectFirstStock,

    /// <summary>作业库位, 同 SelectFirstStock</summary>
    OperationBin,

    /// <summary>默认, 同 SelectFirstStock</summary>
    Default,

    /// <summary>取条码的仓库</summary>
    Barcode,

    /// <summary>自动, 同 SelectFirstStock</summary>
    Auto,
}

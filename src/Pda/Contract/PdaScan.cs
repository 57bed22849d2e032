using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 扫描数据和扫描后返回的结果读取总量等
/// </summary>
public class PdaSummaryInfo
{
    /// <summary>
    /// 扫描量
    /// </summary>
    public decimal ScanQty { get; set; } = 0;

    /// <summary>
    /// (返回数据)处理后的扫描数据
    /// </summary>
    public PdaScanDetail Values { get; set; } = new();

    /// <summary>
    /// (传入)扫描的源数据
    /// </summary>
    public List<PdaBarcode> PdaBarcodes { get; set; } = new();
}

/// <summary>
/// 当前层条码核心扫描参数描述类 参考ExpressionAnalyzerHelper
/// </summary>
public class PdaScanBarcodeArgs
{
    /// <summary>
    /// 来自事务Id
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 功能标识
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string BarcodeString { get; set; }

    /// <summary>
    /// 条码对象(来自于数据库实体)
    /// </summary>
    public List<BarBarcode>? Barcodes { get; set; }

    /// <summary>
    /// 计算结果 是不是逻辑扫描最后的结果层 如果是结果层则需要分割条码至明细 结果层允许参与规则引擎处理
    /// </summary>
    public bool IsResult { get; set; }

    /// <summary>
    /// 是否重复扫描
    /// </summary>
    public bool IsRepeat { get; set; }

    /// <summary>
    /// 扩展参数
    /// </summary>
    public Dictionary<string, object> Properties = new Dictionary<string, object>();
}

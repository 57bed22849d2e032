namespace Lanvirex.Application;

/// <summary>
/// QtyPerPackage must be at least 1; Barcodes defaults to an empty list.
/// </summary>
public class ZfBarPackageBuildInput
{
    /// <summary>
    /// 编码规则
    /// </summary>
    public long CodeRuleId { get; set; }

    /// <summary>
    /// 垛码
    /// </summary>
    public BarPackage Package { get; set; }

    /// <summary>
    /// 每包前段数量
    /// </summary>
    [Range(1, int.MaxValue)]
    public int QtyPerPackage { get; set; }


    /// <summary>
    /// 箱子收的物料条码
    /// </summary>
    public List<BarBarcode> Barcodes { get; set; } = new();
}

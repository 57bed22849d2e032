namespace Lanvirex.Application;

/// <summary>
/// 原材料条码产成品查询入参
/// </summary>
public class RawMaterialInput : BasePageInput
{
    /// <summary>
    /// 原材料代码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 原材料批号
    /// </summary>
    public string BatchNo { get; set; }
}

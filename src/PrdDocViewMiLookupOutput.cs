namespace Lanvirex.Application;

/// <summary>
/// 制造通知单搜索结果
/// </summary>
public class PrdDocViewMiLookupOutput
{
    /// <summary>
    /// 通知单主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 通知单号
    /// </summary>
    public string MiBillNo { get; set; }

    /// <summary>
    /// 工序单号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
}

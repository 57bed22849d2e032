using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// 制造通知单搜索参数
/// </summary>
public class PrdDocViewMiLookupInput : BasePageInput
{
    /// <summary>
    /// 查询关键字
    /// </summary>
    public string Keyword { get; set; }

    /// <summary>
    /// 通知单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }
}

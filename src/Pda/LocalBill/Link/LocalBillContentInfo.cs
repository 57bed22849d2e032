namespace Lanvirex.Application.Pda.LocalBill.Link;

/// <summary>
/// 本地单据列表字段配置
/// </summary>
public class LocalBillContentInfo
{
    /// <summary>
    /// 字段名
    /// </summary>
    public string ScanFiledName { get; set; }

    /// <summary>
    /// 页面显示标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 页面显示列数（默认1列）
    /// </summary>
    public int Col { get; set; } = 1;
}

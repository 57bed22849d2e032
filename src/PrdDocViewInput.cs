namespace Lanvirex.Application;

/// <summary>
/// 生产制程下载统一查询参数
/// </summary>
public class PrdDocViewInput
{
    /// <summary>
    /// 制造通知单号
    /// </summary>
    public string MiBillNo { get; set; }

    /// <summary>
    /// 当前工序主键
    /// </summary>
    public long? OperId { get; set; }

    /// <summary>
    /// 文件名关键字
    /// </summary>
    public string FileName { get; set; }
}

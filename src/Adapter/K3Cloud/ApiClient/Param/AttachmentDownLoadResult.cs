namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 下载结果
/// </summary>
public class AttachmentDownLoadResult
{
    /// <summary>
    /// 开始位置
    /// </summary>
    public long StartIndex { get; set; }

    /// <summary>
    /// 是否最后一次下载
    /// </summary>
    public bool IsLast { get; set; }

    /// <summary>
    /// 文件大小
    /// </summary>
    public long FileSize { get; set; }

    /// <summary>
    /// 文件名
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// 文件内容
    /// </summary>
    public string FilePart { get; set; }

    /// <summary>
    /// 提示信息
    /// </summary>
    public string Message { get; set; }
}

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 附件文件下载结果
/// 用于在内存中传递文件信息，不直接写入磁盘
/// </summary>
public class AttachmentFileResult
{
    /// <summary>
    /// 文件名
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// 文件大小（字节）
    /// </summary>
    public long FileSize { get; set; }

    /// <summary>
    /// 文件内容（字节数组）
    /// 可以在内存中直接使用，或根据需要写入到任意位置
    /// </summary>
    public byte[] FileContent { get; set; }
}

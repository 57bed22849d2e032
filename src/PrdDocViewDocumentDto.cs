namespace Lanvirex.Application;

/// <summary>
/// 关联文件信息
/// </summary>
public class PrdDocViewDocumentDto
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 文件ID
    /// </summary>
    public long FileId { get; set; }

    /// <summary>
    /// 文件名称
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// 文件后缀
    /// </summary>
    public string FileSuffix { get; set; }

    /// <summary>
    /// 文件地址
    /// </summary>
    public string FileUrl { get; set; }
}

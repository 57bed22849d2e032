namespace Admin.NET.Core.Service;

/// <summary>
/// 上传文件输出参数
/// </summary>
public class ImageFileOutput
{
    /// <summary>
    /// 文件Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 服务提供商 本地 oss等
    /// </summary>
    public string Provider { get; set; }

    /// <summary>
    /// 文件名称
    /// </summary>
    public string Name { get => Id.ToString() + Suffix; }

    /// <summary>
    /// 存储的url
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// 文件大小（单位：KB）
    /// </summary>
    public string SizeKb { get; set; }
    
    /// <summary>
    /// 扩展名
    /// </summary>
    public string Suffix { get; set; }

    /// <summary>
    /// 文件存储路径
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    /// 文件原始名称
    /// </summary>
    public string FileName { get; set; }
}

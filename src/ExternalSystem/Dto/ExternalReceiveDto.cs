namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// Holds an image received from outside, linked to a product by SN and kept with both a URL and a
/// physical path so it can be served or read from disk.
/// </summary>
public class ExternalImageReceiveOutput
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 图片文件编号
    /// </summary>
    public long FileId { get; set; }
    /// <summary>
    /// 产品SN号
    /// </summary>
    public string SN { get; set; }
    /// <summary>
    /// 来源IP地址
    /// </summary>
    public string SourceIp { get; set; }
    /// <summary>
    /// 图片URL地址
    /// </summary>
    public string ImageUrl { get; set; }
    /// <summary>
    /// 图片物理路径
    /// </summary>
    public string PhysicalPath {get;set;}
}
/// <summary>
/// Same shape as the image output but for spreadsheets, with FileUrl in place of ImageUrl; changes
/// to one usually need matching changes to the other.
/// </summary>
public class ExternalSpreadsheetReceiveOutput
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 文件编号
    /// </summary>
    public long FileId { get; set; }
    /// <summary>
    /// 产品SN号
    /// </summary>
    public string SN { get; set; }
    /// <summary>
    /// 来源IP地址
    /// </summary>
    public string SourceIp { get; set; }
    /// <summary>
    /// 文件访问URL
    /// </summary>
    public string FileUrl { get; set; }
    /// <summary>
    /// 文件物理路径
    /// </summary>
    public string PhysicalPath {get;set;}
}

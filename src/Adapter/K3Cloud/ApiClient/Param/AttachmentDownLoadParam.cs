namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 附件下载请求实体
/// </summary>
public class AttachmentDownLoadParam : BaseParam
{
    /// <summary>
    /// 文件标识，必坡参数
    /// </summary>
    public string FileId { get; set; }

    /// <summary>
    /// 开始索引
    /// </summary>
    public long StartIndex { get; set; }
}

using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 上传图片输入
/// </summary>
public class QmInspectDeskUploadImageInput
{
    /// <summary>
    /// 图片路径列表
    /// </summary>
    public List<string> ImageList { get; set; }
}

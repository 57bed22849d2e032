namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 单据表单上的关联关系
/// </summary>
public class FormLinkSet
{
    /// <summary>
    /// 是否需要关联的数据库表
    /// </summary>
    public bool IsNeedLinkTable { get; set; }

    /// <summary>
    /// 单据体上的关联关系
    /// </summary>
    public FormLinkEntity[] LinkEntitys { get; set; }
}

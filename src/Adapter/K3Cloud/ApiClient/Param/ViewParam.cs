namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 查看请求信息
/// </summary>
public class ViewParam : BaseParam
{
    /// <summary>
    /// 单据所属组织
    /// </summary>
    public string CreateOrgId { get; set; }

    /// <summary>
    /// 编码
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// 内码ID
    /// </summary>
    public string Id { get; set; }
}

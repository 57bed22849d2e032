namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 查询业务对象信息请求实体
/// </summary>
public class QueryBusinessInfoParam : BaseParam
{
    /// <summary>
    /// 查询的动态表单ID 必录 表单ID
    /// </summary>
    public string FormId { get; set; }
}

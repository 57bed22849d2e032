namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// SwitchCurrentOrganization参数
/// </summary>
public class SwitchOrgParam : BaseParam
{
    /// <summary>
    /// 组织编码
    /// </summary>
    public string OrgNumber { get; set; }
}

namespace Lanvirex.Application;

/// <summary>
/// Trading partner (往来单位) as returned by the cloud service, identified by id, number and name.
/// </summary>
public class CloudOrg
{
    /// <summary>
    /// 往来单位id
    /// </summary>
    public string OrgId { get; set; }

    /// <summary>
    /// 往来单位编号
    /// </summary>
    public string OrgNumber { get; set; }

    /// <summary>
    /// 往来单位名称
    /// </summary>
    public string OrgName { get; set; }
}

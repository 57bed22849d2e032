using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 组织
/// </summary>
[SugarTable("Bd_Organization", "组织")]
public class BdOrganization : EsBdEntityBase
{
}

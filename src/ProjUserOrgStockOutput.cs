/*
 * Results listing a user's linked organizations, as ids or full records.
 */
namespace Lanvirex.Application;

public class ProjUserOrgStockOutput
{
    public List<long> OrgIds { get; set; }
}

public class ProjUserOrgStockOutput2
{
    public List<BdOrganization> Orgs { get; set; }
}

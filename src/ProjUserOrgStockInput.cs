/*
 * Request to replace the organization ids linked to one user.
 */
namespace Lanvirex.Application;

public class ProjUserOrgStockInput
{
    public long UserId { get; set; }

    public List<long> OrgIds { get; set; }
}

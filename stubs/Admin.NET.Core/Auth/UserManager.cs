// Stand-in for Admin.NET.Core: the signed-in user, read from the claims of the current request.
namespace Admin.NET.Core;

/// <summary>The signed-in user of the current request (claims per ClaimConst).</summary>
public class UserManager
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public UserManager(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    private string Claim(string type) => _httpContextAccessor.HttpContext?.User?.FindFirst(type)?.Value;

    private long ClaimId(string type) => long.TryParse(Claim(type), out var value) ? value : 0;

    public long UserId => ClaimId(ClaimConst.UserId);

    public string Account => Claim(ClaimConst.Account);

    public string RealName => Claim(ClaimConst.RealName);

    public long TenantId => ClaimId(ClaimConst.TenantId);

    public long OrgId => ClaimId(ClaimConst.OrgId);

    public bool SuperAdmin => Claim(ClaimConst.AccountType) == ((int)AccountTypeEnum.SuperAdmin).ToString();
}

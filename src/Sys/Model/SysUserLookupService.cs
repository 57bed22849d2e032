using Lanvirex.Application;

namespace Lanvirex.Application.Sys.Model;

public class SysUserLookupService
{
    public Task LookupQueryAsync(SysUserLookupInput userLoopupInput) => throw new NotImplementedException();
    public Task<object> GetLookupDataAsync(StringIdInput input) => throw new NotImplementedException();
}

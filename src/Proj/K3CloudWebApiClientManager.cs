using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Proj;

public static class K3CloudWebApiClientManager
{
    public static K3CloudWebApiClient GetClient(LoginInfo arg1, Action<object> arg2) => throw new NotImplementedException();
}

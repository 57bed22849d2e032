/*
 * Caches K3Cloud Web API clients for the whole process, one per distinct login, so repeated calls
 * reuse one client.
 */
using System.Collections.Concurrent;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Proj;

/// <summary>
/// 金蝶WebApi客户端管理：相同服务器、账套与用户共用一个已登录的客户端
/// </summary>
public static class K3CloudWebApiClientManager
{
    private static readonly ConcurrentDictionary<string, K3CloudWebApiClient> Clients = new();

    /// <summary>
    /// 取得客户端；新建时以 onApiCalled 接收每次调用的信息
    /// </summary>
    public static K3CloudWebApiClient GetClient(LoginInfo loginInfo, Action<ApiCalledEventArgs> onApiCalled)
    {
        // The key includes the password and app secret, so changed credentials create a new
        // client.
        var key = string.Join("|", loginInfo.Url, loginInfo.AccountNumber, loginInfo.UserName, loginInfo.Password, loginInfo.AppId, loginInfo.AppSecret, loginInfo.IsPublicCloud);
        return Clients.GetOrAdd(key, _ =>
        {
            var client = new K3CloudWebApiClient(loginInfo);
            // The callback is bound only when the client is created; a later caller's onApiCalled
            // for an existing key is ignored.
            client.ApiCalled += (_, e) => onApiCalled?.Invoke(e);
            return client;
        });
    }
}

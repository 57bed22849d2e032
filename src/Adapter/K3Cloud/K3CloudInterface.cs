/*
 * Builds K3Cloud API clients from stored ERP account settings and logs each API call those clients
 * report. Both GetK3CloudClient overloads map the same settings fields into a LoginInfo. They
 * differ only in where the settings come from: the current account, or a lookup for a given user.
 * Each returned client is subscribed to Client_ApiCalled, which writes one ErpCloudApiCallLog row
 * per reported call.
 */
using Yitter.IdGenerator;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Cloud;
using System.Linq.Expressions;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class K3CloudInterface(ILogger<K3CloudInterface> logger, K3CloudAccountService k3CloudAccountService) : ITransient
{
    private ILogger<K3CloudInterface> Logger { get; } = logger;

    private K3CloudAccountService AccountService { get; } = k3CloudAccountService;

    public K3CloudClient GetK3CloudClient()
    {
        var config = AccountService.AccountInfo;
        // Extra3 holds the public-cloud flag as text. TryParse accepts "true" or "false" in any
        // letter case and yields false for null, empty or any other text, so a missing value means
        // a non-public-cloud login.
        _ = bool.TryParse(config.Extra3, out bool isPublicCloud);
        var client = new K3CloudClient(new LoginInfo
        {
            Url = config.ServerUrl,
            AccountNumber = config.AccountId,
            UserName = config.DefUserName,
            Password = config.DefPassword,
            AppId = config.Extra1,
            AppSecret = config.Extra2,
            IsPublicCloud = isPublicCloud
        }, Logger);
        // Without this subscription, calls made through the returned client would leave no
        // ErpCloudApiCallLog rows.
        client.ApiCalled += Client_ApiCalled;
        return client;
    }
    public K3CloudClient GetK3CloudClient(SysUser user)
    {
        // Uses the same mapping as the parameterless overload, but the settings are resolved for
        // the given user instead of taken from AccountInfo.
        var config = AccountService.GetErpSettingWithUser(user);
        _ = bool.TryParse(config.Extra3, out bool isPublicCloud);
        var client = new K3CloudClient(new LoginInfo
        {
            Url = config.ServerUrl,
            AccountNumber = config.AccountId,
            UserName = config.DefUserName,
            Password = config.DefPassword,
            AppId = config.Extra1,
            AppSecret = config.Extra2,
            IsPublicCloud = isPublicCloud
        }, Logger);
        client.ApiCalled += Client_ApiCalled;
        return client;
    }

    private void Client_ApiCalled(object sender, ApiCalledEventArgs e)
    {
        // CopyNew gives this handler its own repository copy rather than reusing the resolved
        // instance.
        var db =App.GetService<SqlSugarRepository<ErpCloudApiCallLog>>().CopyNew();
        var log = new ErpCloudApiCallLog
        {
            Id =YitIdHelper.NextId(),
            RelateTranId = e.RelateTranId,
            ActionName = e.K3CloudAction.ToString(),
            AccountNumber = e.AccountNumber,
            K3LoginUser = e.K3LoginUser,
            BeginTime = e.BeginTime,
            EndTime = e.BeginTime.AddMilliseconds(e.UseTime),
            UseTime = e.UseTime,
            Content = e.Content,
            Result = e.Result,
            ClientId = e.ClientId
        };
        // The returned task is not awaited, so the handler returns before the row is written.
        db.InsertAsync(log);
    }
}

/*
 * Wraps one Kingdee SDK client for one set of login details. The constructor stores the login
 * info, points the SDK's in-memory store at the configured data folder when none is set, and
 * creates the SDK client for the URL. Subclasses run requests through AutoLogin, which logs in
 * once under a lock and, after a "Context Is Null" failure, logs in again and retries once. They
 * also use ApiCall, which times the call, raises ApiCalled and only then rethrows any exception
 * the call reported.
 */
using System.Diagnostics;
using Kingdee.CDP.WebApi.SDK;
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 金蝶API客户端基类：持有SDK客户端与登录信息，负责登录、会话丢失后重新登录与调用记录
/// </summary>
public class WebApiClientBase
{
    /// <summary>
    /// Guards Login in AutoLogin so that concurrent first calls do not each log in.
    /// </summary>
    private readonly object _loginLock = new();
    /// <summary>
    /// Set only after a successful Login and never cleared, so a lost session is noticed only
    /// through the "Context Is Null" exception.
    /// </summary>
    private bool _isLogin;

    public WebApiClientBase(LoginInfo loginInfo)
    {
        LoginInfo = loginInfo;
        // 金蝶服务器的替身(内存ERP)：预置数据目录取 appsettings 的 ErpSetting:K3CloudDataFolder，环境变量 K3CLOUD_DATA_FOLDER 优先
        if (string.IsNullOrEmpty(Kingdee.CDP.WebApi.SDK.Core.K3CloudStore.DataFolder) && App.Configuration?["ErpSetting:K3CloudDataFolder"] is { Length: > 0 } folder)
        {
            // A relative folder is resolved against the app's base directory, and an absolute one
            // is kept as given.
            Kingdee.CDP.WebApi.SDK.Core.K3CloudStore.DataFolder = Path.GetFullPath(folder, AppContext.BaseDirectory);
        }
        WebApiClient = new K3CloudApi(loginInfo.Url);
    }

    /// <summary>
    /// 客户端Id，用于区分调用日志
    /// </summary>
    public string ClientId { get; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// 登录信息
    /// </summary>
    public LoginInfo LoginInfo { get; }

    /// <summary>
    /// SDK客户端
    /// </summary>
    protected K3CloudApi WebApiClient { get; }

    /// <summary>
    /// 是否公有云账套
    /// </summary>
    protected bool IsPublicCloud => LoginInfo.IsPublicCloud;

    /// <summary>
    /// 每次接口调用完成后触发
    /// </summary>
    public event EventHandler<ApiCalledEventArgs> ApiCalled;

    /// <summary>
    /// 登录；公有云账套使用应用Id与密钥
    /// </summary>
    public LoginResult Login()
    {
        var json = IsPublicCloud
            ? WebApiClient.LoginByAppSecret(LoginInfo.AccountNumber, LoginInfo.UserName, LoginInfo.AppId, LoginInfo.AppSecret, LoginInfo.LcId)
            : WebApiClient.ValidateLogin(LoginInfo.AccountNumber, LoginInfo.UserName, LoginInfo.Password, LoginInfo.LcId);
        // A JSON body that deserializes to null, or any result type other than Success, throws
        // with the server message, or with the raw JSON when there is no message.
        var result = JsonConvert.DeserializeObject<LoginResult>(json);
        if (result?.LoginResultType != LoginResultType.Success)
        {
            throw new K3CloudWebApiClientException(L.Text["金蝶登录失败：{0}", result?.Message ?? json]);
        }
        _isLogin = true;
        return result;
    }

    /// <summary>
    /// 未登录时先登录；会话丢失(Context Is Null)时重新登录后再执行一次
    /// </summary>
    protected void AutoLogin(Action action)
    {
        // Checking the flag inside the lock lets only the first caller log in.
        lock (_loginLock)
        {
            if (!_isLogin) Login();
        }
        try
        {
            action();
        }
        catch (K3CloudWebApiClientException ex) when (ex.Message == "Context Is Null")
        {
            // The retry logs in without checking the flag, because it is still true after the
            // session was lost. If the action fails a second time, the exception reaches the
            // caller.
            lock (_loginLock)
            {
                Login();
            }
            action();
        }
    }

    /// <summary>
    /// 执行调用并记录：触发ApiCalled后，调用中的异常再抛出
    /// </summary>
    protected void ApiCall(Func<ApiCalledInfo> call)
    {
        // The wall-clock start time is kept for the log, while the Stopwatch measures the duration
        // in milliseconds.
        var beginTime = DateTime.Now;
        var watch = Stopwatch.StartNew();
        // The delegate reports failure through info.Exception instead of throwing, so the event
        // also fires for failed calls. An exception thrown by the delegate itself skips the event.
        var info = call();
        watch.Stop();
        // On failure, the exception message is appended on a new line after any partial result.
        var result = info.Exception == null ? info.Result : $"{info.Result}{Environment.NewLine}{info.Exception.Message}";
        ApiCalled?.Invoke(this, new ApiCalledEventArgs(ClientId, LoginInfo.AccountNumber, LoginInfo.UserName, beginTime,
            (int)watch.ElapsedMilliseconds, info.K3CloudAction, info.Content ?? "", result ?? "", info.RelateTranId));
        if (info.Exception != null)
        {
            // Rethrowing through ExceptionDispatchInfo keeps the original stack trace.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(info.Exception).Throw();
        }
    }
}

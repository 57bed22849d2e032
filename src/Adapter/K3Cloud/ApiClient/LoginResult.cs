namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 登录结果
/// <para>ValidateLogin时返回的结果<see cref="T:LoginResult"/></para>
/// </summary>
public class LoginResult
{
    /// <summary>
    /// 消息
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// 消息编码
    /// </summary>
    public string MessageCode { get; set; }

    /// <summary>
    /// 登录结果类型
    /// </summary>
    public LoginResultType LoginResultType { get; set; }

    /// <summary>
    /// Asp.net Session Id
    /// 若为集群环境需要自行实现Cookie的持久化
    /// </summary>
    public string SessionId { get; set; }

    /// <summary>
    /// 用户Token
    /// </summary>
    public string UserToken { get; set; }
}

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 登录信息
/// </summary>
public class LoginInfo
{
    /// <summary>
    /// 服务器名称
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// 账套编码
    /// </summary>
    public string AccountNumber { get; set; }

    /// <summary>
    /// 用户名
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// 是否公有云账套
    /// </summary>
    public bool IsPublicCloud { get; set; }

    /// <summary>
    /// 第三方系统Id
    /// </summary>
    public string AppId { get; set; } = "";

    /// <summary>
    /// 第三方系统私钥
    /// </summary>
    public string AppSecret { get; set; } = "";

    /// <summary>
    /// 语言Id
    /// </summary>
    public int LcId { get; set; } = 2052;
}

using Furion.ConfigurableOptions;

namespace Lanvirex.Application.Adapter.NS;

/// <summary>
/// 对接NS的系统配置
/// </summary>
public sealed class NSOptions : IConfigurableOptions
{
    //NS配置信息
    /// <summary>
    /// 领域
    /// </summary>
    public string Realm { get; set; }

    /// <summary>
    /// 消费者密钥
    /// </summary>
    public string ConsumerKey { get; set; }
    /// <summary>
    /// 消费者密钥符
    /// </summary>
    public string ConsumerSecret { get; set; }
    /// <summary>
    /// 令牌标识符
    /// </summary>
    public string TokenId { get; set; }
    /// <summary>
    /// 令牌密钥符
    /// </summary>
    public string TokenSecret { get; set; }

    /// <summary>
    /// 基础URL
    /// </summary>
    public string BaseUrl { get; set; }

}

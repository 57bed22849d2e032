namespace Lanvirex.Application.Pda.Base;

/// <summary>
/// Pda Show对象
/// </summary>
public class PdaShow
{
    /// <summary>
    /// 事务ID
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 当前登录操作员
    /// </summary>
    public long UserId { get; set; }

    /// <summary>
    /// 扩展参数
    /// </summary>
    public Dictionary<string, object> Properties = new Dictionary<string, object>();
}

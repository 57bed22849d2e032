namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 源单到目标单的关联
/// </summary>
public class PdaBillLink
{
    /// <summary>源单类型</summary>
    public string SourceKey { get; set; }

    public string SourceTitle { get; set; }

    /// <summary>目标单类型</summary>
    public string DestKey { get; set; }

    public string DestTitle { get; set; }

    /// <summary>红蓝字: 1 蓝字, -1 红字</summary>
    public int Rob { get; set; }
}

namespace Lanvirex.Application;

/// <summary>
/// 用于选择列表入参
/// </summary>
public class LookupInput : BasePageInput
{
    /// <summary>
    /// 关键字
    /// </summary>
    public string Keyword { get; set; }

    /// <summary>
    /// 编码
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }
}

/// <summary>
/// 用于选择列表出参
/// </summary>
public class LookupOutput
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 编码
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }
}

namespace Lanvirex.Application;

/// <summary>
/// 制造工序输出参数
/// </summary>
public class PrdDocViewMiOperDto
{
    /// <summary>
    /// 主键
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 工序编号
    /// </summary>
    public string OperNumber { get; set; }

    /// <summary>
    /// 工序名称
    /// </summary>
    public string OperName { get; set; }
}

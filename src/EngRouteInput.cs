namespace Lanvirex.Application;

/// <summary>
/// Paged filter for process routes by route code, product code and product name.
/// </summary>
public class EngRouteInput : BasePageInput
{
    /// <summary>
    ///  工艺路线编码
    /// </summary>
    public string Number { get; set; }

    /// <summary>
    /// 产品编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string MaterialName { get; set; }
}

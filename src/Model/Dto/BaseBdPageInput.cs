using Admin.NET.Core;

namespace Lanvirex.Application.Model.Dto;
/// <summary>
/// Paging input for base data, which adds code and name filters.
/// </summary>
public class BaseBdPageInput : BasePageInput
{
    /// <summary>
    /// 编码 
    /// </summary>
    public string Number { get; set; }
    /// <summary>
    /// 名称 
    /// </summary>
    public string Name { get; set; }
}

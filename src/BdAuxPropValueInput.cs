using Admin.NET.Core;

namespace Lanvirex.Application;

/// <summary>
/// Paged query input for auxiliary property values, filtered by code and name.
/// </summary>
public class BdAuxPropValueInput : BasePageInput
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

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 撤销分配请求信息
/// </summary>
public class CancelAssignParam : BaseParam
{
	/// <summary>
	/// 待取消分配单据所属组织
	/// </summary>
	public string CreateOrgId { get; set; }

	/// <summary>
	/// 编码
	/// </summary>
	public IList<string> Numbers { get; set; }

	/// <summary>
	/// 内码ID
	/// </summary>
	[JsonConverter(typeof(ListToSeparatorConverter))]
	public List<string> Ids { get; set; }

	/// <summary>
	/// 是否进行联网核查。默认为是 NetworkCheck
	/// </summary>
	public bool? NetworkCtrl { get; set; }
}

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// AllocateParam是调拨申请单的下推
/// <para>在内存中生成下游单据</para>
/// <para>如果用户使用其他下推接口也可调用调拨申请单的下推</para>
/// </summary>
public class AllocateParam : BaseParam
{
	/// <summary>
	/// 需要调拨的ID
	/// </summary>
	[JsonConverter(typeof(ListToSeparatorConverter))]
	public IList<string> PkIds { get; set; }

	/// <summary>
	/// 调拨的实收组织
	/// </summary>
	[JsonConverter(typeof(ListToSeparatorConverter))]
	public IList<string> TOrgIds { get; set; }

	/// <summary>
	/// 是否自动提交和审核
	/// </summary>
	public bool IsAutoSubmitAndAudit { get; set; }
}

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 反审核请求信息
/// </summary>
public class UnAuditParam : BaseParam
{
    /// <summary>
    /// 待反审核单据创建组织
    /// </summary>
    public string CreateOrgId { get; set; }

    /// <summary>
    /// 反审核单据(业务编号)
    /// </summary>
    public IList<string> Numbers { get; set; }

    /// <summary>
    /// 内码ID
    /// </summary>
    [JsonConverter(typeof(ListToSeparatorConverter))]
    public List<string> Ids { get; set; }

    /// <summary>
    /// 交互标记
    /// </summary>
    [JsonConverter(typeof(ListToSeparatorConverter))]
    public List<string> InterationFlags { get; set; }

    /// <summary>
    /// 是否忽略交互标记。交互类型，IF 值类型为bool型， true:跳过交互项，false：依然作为交互项返回给前端
    /// </summary>
    public bool? IgnoreInterationFlag { get; set; }

    /// <summary>
    /// 是否进行联网核查。默认为是 NetworkCheck
    /// </summary>
    public bool? NetworkCtrl { get; set; }

    /// <summary>
    /// 是否校验工作流。false时，不校验审批流，仅单据上定义审核人时可审核; true时，若以审批流产生的待审批记录的处理人进行审核
    /// </summary>
    public bool? IsVerifyProcInst { get; set; }
}

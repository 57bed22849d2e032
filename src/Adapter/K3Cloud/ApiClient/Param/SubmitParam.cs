using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 提交请求信息
/// </summary>
public class SubmitParam : BaseParam
{
    /// <summary>
    /// 单据所属组织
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
    /// 内部员工、提交节点 当提交人是内部员工的人员才可能需要传值，用于提交时，如果流程定义会将单据提交给某个岗位的人去审批，那么当该岗位不仅仅只有一个人的时候， 系统会默认将单据提交给第一个人审批，但有时我们需要指定这个岗位下的指定人员进行审批，那么就可以 用到这个参数，传入指定人员ID
    /// </summary>
    public int? SelectedPostId { get; set; }

    /// <summary>
    /// 是否进行联网核查。默认为是 NetworkCheck
    /// </summary>
    public bool? NetworkCtrl { get; set; }

    /// <summary>
    /// 是否忽略交互标记。交互类型，IF 值类型为bool型， true:跳过交互项，false：依然作为交互项返回给前端
    /// </summary>
    public bool? IgnoreInterationFlag { get; set; }
}

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Convertor;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 实体请求信息
/// </summary>
public class PushParam : BaseParam
{
    /// <summary>
    /// 内码ID 多个ID,用逗号分隔
    /// </summary>
    [JsonConverter(typeof(ListToSeparatorConverter))]
    public IList<string> Ids { get; set; }

    /// <summary>
    /// 编码
    /// </summary>
    public IList<string> Numbers { get; set; }

    /// <summary>
    /// 单据体内码ID
    /// </summary>
    [JsonConverter(typeof(ListToSeparatorConverter))]
    public IList<string> EntryIds { get; set; }

    /// <summary>
    /// 转换规则(内码) 按指定转换规则转换
    /// </summary>
    public string RuleId { get; set; }

    /// <summary>
    /// 目标单据类型 按单据类型，进行转换
    /// </summary>
    public string TargetBillTypeId { get; set; }

    /// <summary>
    /// 制单组织 转换后单据的组织ID。
    /// </summary>
    public int? TargetOrgId { get; set; }

    /// <summary>
    /// 目标单据标识 转换后的目标单据标识。
    /// </summary>
    public string TargetFormId { get; set; }

    /// <summary>
    /// 是否启用默认转换规则 作废
    /// </summary>
    public bool? IsEnableDefaultRule { get; set; }

    /// <summary>
    /// 自定义参数
    /// </summary>
    public Dictionary<string, object> CustomParams { get; set; } = new();

    /// <summary>
    /// 保存出错时是否放弃暂存 若为true: 保存出错时不暂存单据。 若为false:保存出错时，直接暂存单据。
    /// </summary>
    public bool? IsDraftWhenSaveFail { get; set; }
}

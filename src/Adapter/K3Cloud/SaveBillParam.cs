namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// Input for a save. TargetOrgId is nullable so it can be left unset. Data starts as an empty list
/// rather than null.
/// </summary>
public class SaveBillParam
{
    /// <summary>
    /// 业务单据Id
    /// </summary>
    public string SourceFormId { get; set; }

    /// <summary>
    /// 目标单据Id
    /// </summary>
    public string TargetFormId { get; set; }

    /// <summary>
    /// 转换规则Id
    /// </summary>
    public string RuleId { get; set; }

    /// <summary>
    /// 单据转换业务对象Id
    /// </summary>
    public string TargetBillTypeId { get; set; }

    /// <summary>
    /// 单据转换业务组织Id
    /// </summary>
    public int? TargetOrgId { get; set; }

    /// <summary>
    /// BOS内容数组
    /// </summary>
    public List<Dictionary<string, dynamic>> Data { get; set; } = new List<Dictionary<string, dynamic>>();
}

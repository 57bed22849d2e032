using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 来料报告单输入类
/// </summary>
public class QmMbrWorkFlowInput : BasePageInput
{
    /// <summary>
    /// 送检单号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 判定状态
    /// </summary>
    public JudgeStatus? JudgeStatus { get; set; }

    /// <summary>
    /// 检验报告号
    /// </summary>
    public string InspectReportBillNo { get; set; }

    /// <summary>
    /// 检验员
    /// </summary>
    public string InspectReportUserName { get; set; }

    /// <summary>
    /// 供应商
    /// </summary>
    public string SupplierName { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 评审结论
    /// </summary>
    public MRBAdjudicationResult? Result { get; set; }

    /// <summary>
    /// 当前用户是否已评审
    /// 超时的 MRB 单，会员工会自动评审
    /// </summary>
    public bool? IsCurUserJudged { get; set; }

    /// <summary>
    /// 不合格等级
    /// </summary>
    public SeverityLevel? SeverityLevel { get; set; }

    /// <summary>
    /// 是否内部单
    /// </summary>
    public bool? IsInner { get; set; }

    /// <summary>
    /// 搜索关键字
    /// </summary>
    public string SearchKey { get; set; }

    /// <summary>
    /// 搜索字段
    /// </summary>
    public List<string> SelectKeyList { get; set; }

    /// <summary>
    /// 0 质量部门看全部，1 只看与自己相关的
    /// </summary>
    public int QueryType { get; set; }
}

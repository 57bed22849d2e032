using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application;

/// <summary>
/// Paging filter for special-case documents, carrying the base page and sort settings. Each filter
/// field is optional.
/// </summary>
public class ProjSpecialCaseInput : BasePageInput
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 单据状态
    /// </summary>
    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// 特殊情况类型
    /// </summary>
    public SpecialCaseType? SpecialCaseType { get; set; }
}

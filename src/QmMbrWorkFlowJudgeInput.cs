using Lanvirex.Core.Enum;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

/// <summary>
/// 评审输入类
/// </summary>
public class QmMbrWorkFlowJudgeInput
{
    /// <summary>
    /// 质量检验报告ids
    /// </summary>
    [Required(ErrorMessage = "ids是必填项")]
    public List<long> Ids { get; set; }

    /// <summary>
    /// 评审结论
    /// </summary>
    [Required(ErrorMessage = "评审结论是必填项")]
    public MRBAdjudicationResult Result { get; set; }

    /// <summary>
    /// 评审意见
    /// </summary>
    public string Comment { get; set; }
}

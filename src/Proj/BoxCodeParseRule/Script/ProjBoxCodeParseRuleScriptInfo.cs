/*
 * The globals object given to a rule script: the script reads Rule, Code and BoxCodeType and
 * assigns Result, which the service returns.
 */
using Lanvirex.Application.Proj.BoxCodeParseRule.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application.Proj.BoxCodeParseRule.Script;

/// <summary>
///    解释条码信息
/// </summary>
public class ProjBoxCodeParseRuleScriptInfo
{
    public ProjBoxCodeParseRule Rule { get; set; }

    public string? Code { get; set; }

    public ProjBoxCodeParseRuleExplanation Result { get; set; }

    public BoxCodeType? BoxCodeType { get; set; }
}

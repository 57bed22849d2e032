using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Proj.BoxCodeParseRule.Dto;

/// <summary>
/// 客户箱码解析输出参数
/// </summary>
public class ProjBoxCodeParseRuleOutput : ProjBoxCodeParseRule
{
}

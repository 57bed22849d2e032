using Admin.NET.Core;
using Furion.DataValidation;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application.Proj.BoxCodeParseRule.Dto;

/// <inheritdoc />
public class ProjBoxCodeParseRuleInput : BasePageInput
{
    /// <summary>
    ///     编码
    /// </summary>
    public string? Number { get; set; }

    /// <summary>
    ///     名称
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    ///     客户简称
    /// </summary>
    public string? CustomerShortName { get; set; }

    /// <summary>
    /// 功能点
    /// </summary>
    public FunctionPoint? FunctionPoint { get; set; }

    /// <summary>
    ///     外箱码
    /// </summary>
    public string? OuterBoxCode { get; set; }

    /// <summary>
    ///     内箱码
    /// </summary>
    public string? InnerBoxCode { get; set; }
}

/// <summary>
/// 客户箱码解析查询列表输入参数
/// </summary>
public class ProjBoxCodeParseRuleLookupInput : LookupInput
{

}

/// <summary>
/// 客户箱码解析查询列表输出参数
/// </summary>
public class ProjBoxCodeParseRuleLookupOutput
{

}

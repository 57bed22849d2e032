/*
 * Pages customer box-code parse rules and interprets a box code against one rule. When the rule is
 * a script, the stored script text runs with a ProjBoxCodeParseRuleScriptInfo globals object, and
 * whatever the script leaves in Result is returned. Otherwise each rule detail fills one field of
 * the outer or inner box, either by splitting on a separator or by cutting out a range of
 * positions. Every box produced must then have a material number and a non-zero quantity.
 * ExplanationBoxCodeRuleId loads the rule by id before interpreting, and ExplanationBoxCodeToStr
 * turns the result into text.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Lanvirex.Application.Proj.BoxCodeParseRule.Dto;
using Lanvirex.Application.Proj.BoxCodeParseRule.Script;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum.Proj;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Proj.BoxCodeParseRule;

/// <summary>
/// 客户箱码解析服务
/// </summary>
[ApiDescriptionSettings(groupName: "三码合一", Name = "ProjBoxCodeParseRule", Order = 100)]
public class ProjBoxCodeParseRuleService : BaseBdService<ProjBoxCodeParseRule, ProjBoxCodeParseRuleInput, ProjBoxCodeParseRuleOutput,
        ProjBoxCodeParseRuleLookupInput, ProjBoxCodeParseRuleLookupOutput>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Rep and GetAsync, used throughout, come from the base service this constructor initialises.
    /// </summary>
    public ProjBoxCodeParseRuleService(IServiceProvider serviceProvider,
        SqlSugarRepository<ProjBoxCodeParseRule> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 分页查询客户箱码解析
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<ProjBoxCodeParseRuleOutput>> PageAsync(
        ProjBoxCodeParseRuleInput input)
    {
        // Each filter applies only when its input field is set. The text fields match as
        // substrings, FunctionPoint must match exactly, and sorting and paging follow the input.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.Number), t1 => t1.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), t1 => t1.Name.Contains(input.Name))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerShortName),
                t1 => t1.CustomerShortName.Contains(input.CustomerShortName))
            .WhereIF(input.FunctionPoint is not null, t1 => t1.FunctionPoint == input.FunctionPoint)
            .WhereIF(!string.IsNullOrEmpty(input.OuterBoxCode), t1 => t1.OuterBoxCode.Contains(input.OuterBoxCode))
            .WhereIF(!string.IsNullOrEmpty(input.InnerBoxCode), t1 => t1.InnerBoxCode.Contains(input.InnerBoxCode))
            .Select<ProjBoxCodeParseRuleOutput>().OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 解释客户箱码
    /// </summary>
    /// <returns></returns>
    [HttpPost("explanationBoxCodeRuleId")]
    public async Task<ProjBoxCodeParseRuleExplanation> ExplanationBoxCodeRuleId(ProjBoxCodeParseRuleExplanationBoxCodeInput input)
    {
        // The rule is always loaded from storage by id, so the interpretation below never uses a
        // Rule sent by the client.
        var rule = await GetAsync(new IdInput() { Id = input.Id });
        if (rule is null) throw Oops.Bah("没有找到客户箱码解析配置");

        input.Rule = rule;

        return await ExplanationBoxCode(new ProjBoxCodeParseRuleExplanationBoxCodeInput()
        {
            Code = input.Code,
            Id = input.Id,
            BoxCodeType = input.BoxCodeType,
            Rule = rule
        });
    }

    /// <summary>
    /// 解释客户箱码字符串
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("explanationBoxCodeToStr")]
    public async Task<string> ExplanationBoxCodeToStr(ProjBoxCodeParseRuleExplanationBoxCodeInput input)
    {
        // A missing box prints as blanks. With only an outer box "ABC", qty 10, the inner part
        // reads "客户物料编码:  数量: ;".
        var explanation = await ExplanationBoxCode(input);
        return $"外箱箱码: 客户物料编码: {explanation.OutBox?.CustomMaterialNumber} 数量: {explanation.OutBox?.Qty};" +
               $"内箱箱码: 客户物料编码: {explanation.InnerBox?.CustomMaterialNumber} 数量: {explanation.InnerBox?.Qty};";
    }

    /// <summary>
    /// 解释客户箱码
    /// </summary>
    /// <returns></returns>
    [HttpPost("explanationBoxCode")]
    public async Task<ProjBoxCodeParseRuleExplanation> ExplanationBoxCode(ProjBoxCodeParseRuleExplanationBoxCodeInput input)
    {
        // Through the explanationBoxCode endpoint the rule comes straight from the request body.
        var rule = input.Rule;

        if (rule is null) throw Oops.Bah("没有找到客户箱码解析配置");

        // 如果为脚本, 转单独进行解释
        if (rule.IsScript)
        {
            // 脚本只执行已保存的解析配置
            ProjBoxCodeParseRule? storedRule = await GetAsync(new IdInput() { Id = rule.Id });
            // The script path re-reads the rule by Id and runs the stored script text, so only a
            // saved rule still marked IsScript can run.
            if (storedRule is null || !storedRule.IsScript) throw Oops.Bah("没有找到客户箱码解析配置");
            rule = storedRule;

            // Every loaded, non-dynamic assembly that has a file location is referenced, so the
            // script can use any type the application has loaded. Assemblies whose metadata cannot
            // be read are written to the console and skipped.
            var option = ScriptOptions.Default;
            var refs = new List<MetadataReference>();
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                {
                    try
                    {
                        refs.Add(MetadataReference.CreateFromFile(assembly.Location));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
            }

            option = option.WithReferences(refs);

            // Passing ProjBoxCodeParseRuleScriptInfo as the globals type exposes Rule, Code,
            // BoxCodeType and Result to the script as top-level names.
            var script = CSharpScript.Create(
                rule.Script!,
                option,
                typeof(ProjBoxCodeParseRuleScriptInfo)
            );

            // Code is handed over as is. The fallback to the rule's sample box codes happens only
            // on the detail path.
            var model = new ProjBoxCodeParseRuleScriptInfo()
            {
                Code = input.Code,
                Rule = rule!,
                BoxCodeType = input.BoxCodeType
            };

            // 全局变量，可以在脚本中调用
            var _ = script.RunAsync(model).Result;

            // This path skips the material-number and quantity checks; the result is whatever the
            // script assigned, or null if it set nothing.
            return model.Result;
        }

        // Details are applied in order, so a later detail for the same box and field overwrites an
        // earlier one.
        var explanation = new ProjBoxCodeParseRuleExplanation();
        foreach (var detail in rule.Details)
        {
            await ExplanationBoxCodeDetail(explanation, rule, detail, input.Code, input.BoxCodeType);
        }

        // A box is checked only if some detail created it. If no detail passed the type filter,
        // both boxes stay null and are returned without an error.
        if (explanation.OutBox is not null)
        {
            // Qty is a decimal that defaults to 0, so a box with no quantity detail fails here as
            // well.
            if (string.IsNullOrEmpty(explanation.OutBox!.CustomMaterialNumber)) throw Oops.Bah("外箱: 客户物料编码解释为空");

            if (explanation.OutBox!.Qty == 0) throw Oops.Bah("外箱: 数量解释为0");
        }

        if (explanation.InnerBox is not null)
        {
            if (string.IsNullOrEmpty(explanation.InnerBox!.CustomMaterialNumber)) throw Oops.Bah("内箱: 客户物料编码解释为空");

            if (explanation.InnerBox!.Qty == 0) throw Oops.Bah("内箱: 数量解释为0");
        }
        return explanation;
    }

    /// <summary>
    /// 解释箱码详情
    /// </summary>
    private async Task ExplanationBoxCodeDetail(ProjBoxCodeParseRuleExplanation explanation, ProjBoxCodeParseRule rule,
        ProjBoxCodeParseRuleDetail detail, string? code, BoxCodeType? boxCodeType)
    {
        ProjBoxCodeParseRuleBox box;

        // The first detail of a given type creates that box through ??=, and later details of the
        // same type fill the same object.
        switch (detail.BoxCodeType)
        {
            case BoxCodeType.OuterBox:
                // When the caller names a box type, details for the other type are skipped and
                // that box stays null.
                if (boxCodeType != null && boxCodeType != BoxCodeType.OuterBox) return;
                box = explanation.OutBox ??= new ProjBoxCodeParseRuleBox()
                {
                    Code = code
                };
                break;

            case BoxCodeType.InnerBox:
                if (boxCodeType != null && boxCodeType != BoxCodeType.InnerBox) return;
                box = explanation.InnerBox ??= new ProjBoxCodeParseRuleBox()
                {
                    Code = code
                };
                break;

            default:
                throw Oops.Bah("不支持的类型");
        }

        // With no input code, the rule's stored sample code for that box type is parsed instead.
        // box.Code was already set above and stays empty.
        if (string.IsNullOrEmpty(code))
        {
            code = detail.BoxCodeType switch
            {
                BoxCodeType.OuterBox => rule.OuterBoxCode,
                BoxCodeType.InnerBox => rule.InnerBoxCode,
                _ => throw Oops.Bah("不支持的类型")
            };
        }

        // FieldName values other than these three add nothing to the box, although the box has
        // already been created.
        switch (detail.FieldName)
        {
            case FieldName.CustomMaterialNumber:
                box.CustomMaterialNumber = await GetExplanationValue(detail, code!);
                break;

            case FieldName.Quantity:
                (box.Qty, box.UnitName) = await GetExplanationUnitValue(detail, code!);
                break;

            case FieldName.MnemonicCode:
                box.MnemonicCode = await GetExplanationValue(detail, code!);
                break;
        }
    }

    /// <summary>
    /// 获取解释的值
    /// </summary>
    /// <param name="detail"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    /// <exception cref="Furion.FriendlyException.AppFriendlyException"></exception>
    private Task<string> GetExplanationValue(ProjBoxCodeParseRuleDetail detail, string code)
    {
        // This covers a null code, for example when the rule's stored sample code was itself null.
        code ??= "";

        // SingleCode uses the whole code as the value, with no splitting.
        if (detail.BoxCodeSource == BoxCodeSource.SingleCode)
        {
            return Task.FromResult(code);
        }

        // 分隔符
        if (detail.ParseMethod == ParseMethod.Separator)
        {
            if (string.IsNullOrEmpty(detail.Separator)) throw Oops.Bah("分段位为空");

            // Segments are 1-based and empty segments are kept. For example, "A|B|C" split on "|"
            // with SegmentNumber 2 gives "B".
            var splitArray = code.Split(detail.Separator!);

            if (splitArray.Length < detail.SegmentNumber)
                throw Oops.Bah(
                    $"分段位只有[{splitArray.Length}], 但段数为[{detail.SegmentNumber}], 分隔符为[{detail.Separator}]");

            return Task.FromResult(splitArray[detail.SegmentNumber - 1]);
        }

        // 位数截取

        if (detail.StartPosition <= 0) throw Oops.Bah("位数方式截取, 但起始位为0");

        // Positions are 1-based and inclusive. For example, Start 3 and End 6 on "AB1234XY" gives
        // Substring(2, 4), which is "1234".
        if (detail.EndPosition <= 0) throw Oops.Bah("位数方式截取, 但截止位为0");

        if (code.Length < detail.EndPosition)
            throw Oops.Bah($"截止位为[{detail.EndPosition}], 但解释条码长度为[{code.Length}]");

        // 位数截取
        return Task.FromResult(code.Substring(detail.StartPosition - 1,
            detail.EndPosition - detail.StartPosition + 1));
    }


    /// <summary>
    /// 获取解释的值和单位
    /// </summary>
    /// <param name="detail"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    /// <exception cref="Furion.FriendlyException.AppFriendlyException"></exception>
    private async Task<(decimal val, string unit)> GetExplanationUnitValue(
        ProjBoxCodeParseRuleDetail detail, string code)
    {
        // The raw text comes from the same extraction that the other fields use.
        var valStr = await GetExplanationValue(detail, code);

        // Surrounding whitespace is trimmed before parsing with the current culture, so " 0010 "
        // becomes 10.
        if (!decimal.TryParse(valStr.Trim(), out var val))
            throw Oops.Bah("解释的数量字段, 解释的值为[" + valStr + "], 不能转换成数量");

        // For any QuantityUnit other than Pcs or K, the unit stays an empty string.
        var unit = "";
        switch (detail.QuantityUnit)
        {
            case QuantityUnit.Pcs:
                unit = "PCS";
                break;

            case QuantityUnit.K:
                unit = "K";
                break;
        }

        return (val, unit);
    }
}

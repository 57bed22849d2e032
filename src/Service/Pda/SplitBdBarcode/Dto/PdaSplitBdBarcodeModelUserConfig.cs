/*
 * Keeps a user's split settings as a template list, initialized empty so readers need no null
 * check.
 */
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.SplitBarcode;

namespace Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;

/// <summary>
/// 拆分条码的用户配置: 每种条码(FuncKey)选用的模板
/// </summary>
public class PdaSplitBdBarcodeModelUserConfig : IModelUserConfig
{
    public List<PdaSplitTemplateInfo> TemplateInfos { get; set; } = new();
}

/*
 * Stores a user's split-barcode settings as a list of template entries, each pairing a function
 * key with a template id.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Service.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.SplitBarcode;

public class PdaSplitBarcodeModelUserConfig : IModelUserConfig
{
    /// <summary>
    /// The list starts empty rather than null, so lookups work before any entry is saved.
    /// </summary>
    public List<PdaSplitTemplateInfo> TemplateInfos { get; set; } = new List<PdaSplitTemplateInfo>();
}

public class PdaSplitTemplateInfo
{
    /// <summary>
    /// 功能Key
    /// </summary>
    public string FuncKey { get; set; }

    /// <summary>
    /// 包装信息来源(没有为拆條碼)
    /// </summary>
    public string CurTemplateId { get; set; }

}

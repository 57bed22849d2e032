/*
 * Holds the session state for a PDA color-box check. It keeps the current and temporary BdBarcode,
 * the template id already used, a submit flag, the user's saved template settings and the loaded
 * report templates. It also keeps the field-to-value maps that feed the display. TemplateCells
 * defines the single editable select column that lets the user pick a template.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.SplitBarcode;
using Lanvirex.Core.Entity;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.ColorBoxCheck;

public class PdaColorBoxCheckData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }

    public bool IsEmptyData()
    {
        return true;
    }

    public BdBarcode CurBarcode { get; set; }
    /// <summary>
    /// 曾使用的包装模板ID
    /// </summary>
    public string CurTemplateId { get; set; }

    /// <summary>
    /// 是否提交
    /// </summary>
    public bool IsSubmit { get; set; }

    /// <summary>
    /// Starts as a color-box show object, so DataShow can be used before anything is assigned to
    /// it.
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaColorBoxCheckBarcodeShow();

    public PdaColorBoxCheckModelUserConfig UserConfig { get; set; }
    public BdBarcode TempBarcode { get; set; }
    /// <summary>
    /// The map is get-only, so it is filled in place and never swapped.
    /// </summary>
    public Dictionary<string, string> BarcodeCells { get; } = new();

    /// <summary>
    /// 模板列表
    /// </summary>
    public List<SysReportTemplate> Templates { get; set; } = new List<SysReportTemplate>();

    /// <summary>
    /// 模板列
    /// </summary>
    public List<PdaColumn> TemplateCells { get; } = new List<PdaColumn>()
    {
        new PdaColumn
        {
            // The caption is localized through L.Text when the object is built. The Options list
            // starts empty, so the select offers no choices until options are added.
            Fieldname = "template",
            Caption = L.Text["选择模板"],
            Type = "select",
            Readonly = false,
            IsShow = true,
            FieldDataKey = "template.template",
            Options = new List<PdaColumnOption>()
        },
    };

    /// <summary>
    /// 模板数据
    /// </summary>
    public Dictionary<string, string> TemplateValues = new Dictionary<string, string>();
}

/*
 * Holds the state of one split-barcode transaction: the current barcode, the report templates and
 * the selected one, the entered cells, the user config and the list of split barcodes. The
 * template select column starts with no options, so they have to be filled from Templates before
 * it is shown.
 */
using System.Collections.Generic;
using Furion;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model.Basic.Local;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Core.Entity;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Service.Pda.SplitBarcode;

public class PdaSplitBarcodeData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    public PdaShow DataShow { get; set; } = new PdaSplitBarcodeShow();

    /// <summary>
    /// Returns true whatever the object contains.
    /// </summary>
    public bool IsEmptyData()
    {
        return true;
    }

    public Dictionary<string, string> BarcodeCells { get; } = new();
    public BarBarcode? CurBarcode { get; set; }
    public string CurTemplateId { get; set; }
    public List<SysReportTemplate> Templates { get; set; } = new List<SysReportTemplate>();

    /// <summary>
    /// One select column whose FieldDataKey "template.template" is the key that
    /// PdaColorBoxCheckModel.SelectFieldData routes to template selection.
    /// </summary>
    public List<PdaColumn> TemplateCells { get; } = new()
    {
        new PdaColumn
        {
            Fieldname = "template",
            Caption = L.Text["选择模板"],
            Type = "select",
            Readonly = false,
            IsShow = true,
            FieldDataKey = "template.template",
            Options = new List<PdaColumnOption>()
        }
    };

    /// <summary>
    /// Holds the selected template Id under the key "template".
    /// </summary>
    public Dictionary<string, string> TemplateValues = new();
    public bool IsSubmit { get; set; }
    /// <summary>
    /// Null until a config is loaded or created for the user.
    /// </summary>
    public PdaSplitBarcodeModelUserConfig? UserConfig { get; set; }

    public List<PdaSplitBarcode> SplitBarcodes { get; set; } = new List<PdaSplitBarcode>();
}

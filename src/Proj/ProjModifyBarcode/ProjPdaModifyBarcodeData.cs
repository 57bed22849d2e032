/*
 * Holds the per-transaction state of a barcode modification screen: the current barcode, its cell
 * values, the report templates on offer and the chosen template id. Its display object starts as a
 * ProjPdaModifyBarcodeShow.
 */
using Lanvirex.Core.Entity;
using System;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Furion.Localization;

namespace Lanvirex.Application.Proj.ProjModifyBarcode
{
    public class ProjPdaModifyBarcodeData : IPdaData
    {
        public String? ModelKey { get; set; }

        public long TranId { get; set; }

        public long UserId { get; set; }

        public PdaShow DataShow { get; set; } = new ProjPdaModifyBarcodeShow();

        public Dictionary<String, String> BarcodeCells { get; } = new Dictionary<String, String>() ;

        public BarBarcode? CurBarcode { get; set; }

        public List<SysReportTemplate> Templates { get; set; } = new List<SysReportTemplate>();

        /// <summary>
        /// Starts with a single editable "template" select column whose Options list begins empty.
        /// </summary>
        public List<PdaColumn> TemplateCells { get; } = new List<PdaColumn>()
        {
            new() {Fieldname = "template", Caption = L.Text["选择模板"], FieldDataKey = "template.template", Type = "select", Readonly = false,IsShow = true, Options = new()},
        };

        public Dictionary<string,string> TemplateValues =new Dictionary<string,string>(); 
        public String? CurTemplateId { get; set; }

        /// <summary>
        /// Returns true whatever the fields hold.
        /// </summary>
        public bool IsEmptyData() => true;

        public bool IsSubmit { get; set; }

        public ProjPdaModifyBarcodeModelUserConfig? UserConfig { get; set; }
    }
}

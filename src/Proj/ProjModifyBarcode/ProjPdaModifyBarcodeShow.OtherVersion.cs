/*
 * Display state for the quantity-change screen, filled by the model's RefreshShow: barcode cell
 * texts keyed by field name, the template column and selection values, and whether the current
 * scan was submitted.
 */
using System.Collections.Generic;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Contract;

namespace Lanvirex.Application.Proj.ProjModifyBarcode
{
    public class ProjPdaModifyBarcodeShow : PdaShow
    {
        public Dictionary<string, string> BarcodeCells = new Dictionary<string, string>();

        public List<PdaColumn> TemplateCells { get; set; }

        public Dictionary<string, string> TemplateValues = new Dictionary<string, string>();

        public bool IsSubmit { get; set; }
    }
}

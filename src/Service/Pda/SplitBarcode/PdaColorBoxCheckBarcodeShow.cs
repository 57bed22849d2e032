/*
 * Extends PdaShow with template columns, two string-to-string maps for barcode and template
 * values, and a submit flag; both maps start empty while TemplateCells starts null.
 */
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Service.Pda.SplitBarcode
{
    public class PdaColorBoxCheckBarcodeShow : PdaShow
    {
        public List<PdaColumn> TemplateCells { get; set; }
        public Dictionary<string, string> BarcodeCells = new Dictionary<string, string>();
        public Dictionary<string, string> TemplateValues = new Dictionary<string, string>();
        public bool IsSubmit { get; set; }
    }
}

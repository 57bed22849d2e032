/*
 * Display-side fields for the barcode modification screen: barcode cell values, template columns
 * and template values, and the submit flag.
 */
using System;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Proj.ProjModifyBarcode
{
    public class ProjPdaModifyBarcodeShow : PdaShow
    {
        public Dictionary<String, String> BarcodeCells = new Dictionary<String, String>();
        /// <summary>
        /// Nullable here, unlike the non-null TemplateCells list in the data class.
        /// </summary>
        public List<PdaColumn>? TemplateCells = new List<PdaColumn>();

        public Dictionary<string, string> TemplateValues = new Dictionary<string, string>();

        public bool IsSubmit { get; set; }
    }
}

/*
 * Display model for the barcode query screen. On every refresh its BarcodeCells is replaced by the
 * data's dictionary.
 */
using System;
using Lanvirex.Application.Pda.Base;
using System.Collections.Generic;

namespace Lanvirex.Application.Proj.ProjQueryBarcode
{
    public class ProjPdaQueryBarcodeShow : PdaShow
    {
        public Dictionary<String, String> BarcodeCells = new Dictionary<String, String>();
    }
}

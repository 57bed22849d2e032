/*
 * Request bodies for barcode-model controller actions. Each carries a Key plus a list of barcodes
 * or barcode ids, and every list starts empty rather than null.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Collections.Generic;

namespace Lanvirex.Application.Model.Dto
{
    public class BarModelControllerBuildInput
    {
        public string Key { get; set; }
        public List<BarBarcode> Barcodes { get; set; } = new();
    }

    public class BarModelControllerDisuseInput
    {
        public string Key { get; set; }
        public List<long> BarcodeIds { get; set; } = new();
    }

    public class BarModelControllerUpdatePrintedQtyInput
    {
        public string Key { get; set; }
        public List<long> BarcodeIds { get; set; } = new();
    }
}

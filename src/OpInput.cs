/*
 * Request bodies for barcode build, printed-quantity update and disuse operations; their lists
 * start empty, so a body that omits the field gives an empty list, not null.
 */
namespace Lanvirex.Application;

public class BarBarcodeBuildInput
{
    public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();
}

public class UpdatePrintedQtyInput
{
    public List<long> BarcodeIds { get; set; } = new List<long>();
}

public class BarBarcodeDisuseInput
{
    public List<long> BarcodeIds { get; set; } = new List<long>();
}

public class IdEntryIdStrInput
{
    public string Id { get; set; }

    public string EntryId { get; set; }
}

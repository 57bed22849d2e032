using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.ColoBoxrCheck.Dto;
/// <summary>
/// Pairs a key with a scanned barcode, as PdaSplitBarcode does.
/// </summary>
public class PdaColorBoxrCheckBarcode
{
    public string Key { get; set; }
    public BarBarcode Barcode { get; set; }
}

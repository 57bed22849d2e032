/*
 * Pairs a string key with a BarBarcode entity for color-box checks.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.ColorBoxCheck.Dto;
public class PdaColorBoxCheckBarcode
{
    public string Key { get; set; }
    public BarBarcode Barcode { get; set; }
}

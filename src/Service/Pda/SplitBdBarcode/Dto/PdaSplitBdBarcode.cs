/*
 * Pairs a key string with a barcode entity for barcode splitting.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;

public class PdaSplitBdBarcode
{
    public string Key { get; set; }
    public BdBarcode Barcode { get; set; }
}

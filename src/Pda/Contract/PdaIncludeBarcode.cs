/*
 * Links a scanned barcode to the quantity of it allotted to one detail row.
 */
namespace Lanvirex.Application.Pda.Contract;

/// <summary>明细行包含的条码和分到该行的数量</summary>
public class PdaIncludeBarcode
{
    public PdaBarcode PdaBarcode { get; set; }
    public decimal IncludeQty { get; set; }
}

/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace Lanvirex.Application.Pda.Enum;

public class PdaStockCountScanDetail
{
}

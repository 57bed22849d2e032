/*
 * An empty class with no fields, properties or methods declared.
 */
namespace Lanvirex.Application.Pda.Enum;

public class PdaStockCountSourceHead
{
}

namespace Lanvirex.Core.Entity;

public class BdStockLoc : BdEntityBase
{
}

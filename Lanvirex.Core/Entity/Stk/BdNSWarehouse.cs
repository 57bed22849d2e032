namespace Lanvirex.Core.Entity.Stk;

public class BdNSWarehouse
{
}

namespace Lanvirex.Application;

public class StkInventoryFreezeLogRollback
{
}

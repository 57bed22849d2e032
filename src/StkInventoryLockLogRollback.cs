namespace Lanvirex.Application;

public class StkInventoryLockLogRollback
{
}

namespace Lanvirex.Application;

public class StkInventoryPreInLogRollback
{
}

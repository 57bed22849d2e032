namespace Lanvirex.Application;

public class StkInventoryLogRollback
{
}

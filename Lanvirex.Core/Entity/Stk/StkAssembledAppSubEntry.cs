namespace Lanvirex.Core.Entity.Stk;

public class StkAssembledAppSubEntry
{
}

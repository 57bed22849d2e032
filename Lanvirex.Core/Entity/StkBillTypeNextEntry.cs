namespace Lanvirex.Core.Entity;

public class StkBillTypeNextEntry
{
}

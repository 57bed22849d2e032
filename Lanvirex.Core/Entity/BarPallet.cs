namespace Lanvirex.Core.Entity;

public class BarPallet
{
}

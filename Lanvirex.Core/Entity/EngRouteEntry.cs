namespace Lanvirex.Core.Entity;

public class EngRouteEntry
{
}

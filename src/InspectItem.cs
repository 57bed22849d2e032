namespace Lanvirex.Application;

public class InspectItem
{
}

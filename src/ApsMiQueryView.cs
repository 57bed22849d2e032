namespace Lanvirex.Application;

public class ApsMiQueryView
{
}

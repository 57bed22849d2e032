namespace Lanvirex.Application;

public class ApsMiBillLookupQueryOutput
{
}

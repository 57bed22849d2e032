namespace Lanvirex.Application;

public class PrdMiBillLookupQueryView
{
}

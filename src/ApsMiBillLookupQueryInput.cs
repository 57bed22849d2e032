namespace Lanvirex.Application;

public class ApsMiBillLookupQueryInput
{
    public object PageObject() => throw new NotImplementedException();
}

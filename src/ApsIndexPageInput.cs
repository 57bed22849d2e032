namespace Lanvirex.Application;

public class ApsIndexPageInput
{
    public object PageObject() => throw new NotImplementedException();
}

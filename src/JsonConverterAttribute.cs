namespace Lanvirex.Application;

public class JsonConverterAttribute : Attribute
{
    public JsonConverterAttribute(Type arg1) { }
}

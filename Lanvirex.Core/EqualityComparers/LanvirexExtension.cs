namespace Lanvirex.Core.EqualityComparers;

public static class LanvirexExtension
{
    public static object GetPropertyValue(this object source, string propertyName) => throw new NotImplementedException();
    public static object GetDescriptionValue(this Type source) => throw new NotImplementedException();
}

namespace Lanvirex.Core.Extensions;

public static class LanvirexExtension
{
    public static object IncludesAllFirstLayer(this IQueryable<char> source) => throw new NotImplementedException();
}

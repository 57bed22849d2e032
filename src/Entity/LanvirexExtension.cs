namespace Lanvirex.Application.Entity;

public static class LanvirexExtension
{
    public static object IncludesAllFirstLayer(this IQueryable<char> source, object navigationNames) => throw new NotImplementedException();
}

namespace Lanvirex.Application.Pda.Localization;

public static class LanvirexExtension
{
    public static IEnumerable<object> InnerJoin(this IQueryable<char> source, Func<object, object, bool> arg1) => throw new NotImplementedException();
}

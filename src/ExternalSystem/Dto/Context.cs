namespace Lanvirex.Application.ExternalSystem.Dto;

public static class Context
{
    public static IEnumerable<object> Queryable<TResult>() => throw new NotImplementedException();
    public static object Updateable(object bill) => throw new NotImplementedException();
}

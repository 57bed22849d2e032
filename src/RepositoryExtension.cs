namespace Lanvirex.Application;

/// <summary>Access to the store behind a repository.</summary>
public static class RepositoryExtension
{
    /// <summary>The store client of the repository (its current connection), for queries on other tables.</summary>
    public static ISqlSugarClient GetDB<T>(this SqlSugarRepository<T> rep) where T : class, new() => rep.Context;
}

// Stand-in for Admin.NET.Core: the repository every service resolves from DI, over the shared SqlSugarScope.
namespace Admin.NET.Core;

/// <summary>
/// Repository of one entity. Its Context is the shared store; when the signed-in user's tenant id
/// names a connection config of its own, the repository works on that database instead.
/// </summary>
public class SqlSugarRepository<T> : SimpleClient<T> where T : class, new()
{
    public SqlSugarRepository() : base(SqlSugarSetup.ContextFor(typeof(T)))
    {
    }

    /// <summary>The shared SqlSugarScope, for units of work that span repositories.</summary>
    public ISqlSugarClient RootContext => SqlSugarSetup.Scope;
}

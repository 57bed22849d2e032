// Stand-in for SqlSugar: the clients (SqlSugarScope, SqlSugarClient, per-connection SqlSugarProvider), connection configs,
// tenants and transactions over SQLite files (Microsoft.Data.Sqlite).
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Microsoft.Data.Sqlite;

namespace SqlSugar;

public class ConnectionConfig
{
    public object ConfigId { get; set; } = "0";
    public DbType DbType { get; set; } = DbType.Sqlite;
    public string ConnectionString { get; set; }
    public string DbLinkName { get; set; }
    public bool IsAutoCloseConnection { get; set; } = true;
    public InitKeyType InitKeyType { get; set; } = InitKeyType.Attribute;
    public ConnMoreSettings MoreSettings { get; set; }
    public ConfigureExternalServices ConfigureExternalServices { get; set; }
    public AopEvents AopEvents { get; set; }
    public List<SlaveConnectionConfig> SlaveConnectionConfigs { get; set; }
    public int LanguageType { get; set; }
    public string IndexSuffix { get; set; }
}

public class SlaveConnectionConfig
{
    public int HitRate { get; set; } = 1;
    public string ConnectionString { get; set; }
}

public class ConnMoreSettings
{
    public bool IsAutoRemoveDataCache { get; set; }
    public bool IsWithNoLockQuery { get; set; }
    public bool IsWithNoLockSubquery { get; set; }
    public bool DisableNvarchar { get; set; }
    public bool PgSqlIsAutoToLower { get; set; } = true;
    public bool PgSqlIsAutoToLowerCodeFirst { get; set; } = true;
    public bool EnableCodeFirstEnumToString { get; set; }
    public bool SqliteCodeFirstEnableDefaultValue { get; set; }
    public bool SqliteCodeFirstEnableDescription { get; set; }
    public bool IsCorrectErrorSqlParameterName { get; set; }
    public bool EnableOracleIdentity { get; set; }
    public bool DisableMillisecond { get; set; }
    public int DefaultCacheDurationInSeconds { get; set; }
    public bool IsNoReadXmlDescription { get; set; }
}

public class ConfigureExternalServices
{
    public Action<System.Reflection.PropertyInfo, EntityColumnInfo> EntityService { get; set; }
    public Action<Type, EntityInfo> EntityNameService { get; set; }
}

public class AopEvents
{
    public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
    public Action<string, SugarParameter[]> OnLogExecuted { get; set; }
    public Action<SqlSugarException> OnError { get; set; }
    public Action<object, DataFilterModel> DataExecuting { get; set; }
    public Action<object, DataAfterModel> DataExecuted { get; set; }
}

/// <summary>What one column of an entity about to be written gives to Aop.DataExecuting.</summary>
public class DataFilterModel
{
    public DataFilterType OperationType { get; set; }
    public EntityColumnInfo EntityColumnInfo { get; set; }
    public object EntityValue { get; set; }
    public string PropertyName => EntityColumnInfo?.PropertyName;
    public EntityInfo EntityInfo { get; set; }
    public void SetValue(object value) => EntityColumnInfo.SetValue(EntityValue, value);
    public bool IsAnyAttribute<T>() where T : Attribute => EntityColumnInfo?.PropertyInfo.IsDefined(typeof(T), true) ?? false;
    public T GetAttribute<T>() where T : Attribute => (T)EntityColumnInfo?.PropertyInfo.GetCustomAttributes(typeof(T), true).FirstOrDefault();
}

public class DataAfterModel
{
    public DataFilterType OperationType { get; set; }
    public EntityInfo EntityInfo { get; set; }
    public object EntityValue { get; set; }
    public List<EntityColumnInfo> EntityColumnInfos { get; set; }
    public object GetValue(string propertyName) => EntityInfo.Column(propertyName)?.GetValue(EntityValue);
}

/// <summary>The events a caller sets on a connection of a client.</summary>
public class AopProvider
{
    public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
    public Action<string, SugarParameter[]> OnLogExecuted { get; set; }
    public Action<SqlSugarException> OnError { get; set; }
    public Action<object, DataFilterModel> DataExecuting { get; set; }
    public Action<object, DataAfterModel> DataExecuted { get; set; }
    public Func<string, SugarParameter[], KeyValuePair<string, SugarParameter[]>> OnExecutingChangeSql { get; set; }
    public Action<DiffLogModel> OnDiffLogEvent { get; set; }
}

public class DiffLogModel
{
    public List<DiffLogTableInfo> AfterData { get; set; }
    public List<DiffLogTableInfo> BeforeData { get; set; }
    public SugarParameter[] Parameters { get; set; }
    public string Sql { get; set; }
    public TimeSpan? Time { get; set; }
    public object BusinessData { get; set; }
    public string DiffType { get; set; }
}

public class DiffLogTableInfo
{
    public string TableName { get; set; }
    public string TableDescription { get; set; }
    public List<DiffLogColumnInfo> Columns { get; set; }
}

public class DiffLogColumnInfo
{
    public string ColumnName { get; set; }
    public string ColumnDescription { get; set; }
    public object Value { get; set; }
    public bool IsPrimaryKey { get; set; }
}

/// <summary>Global filters applied to every query of an entity type that matches (e.g. soft delete).</summary>
public class QueryFilterProvider
{
    internal readonly List<(Type Type, LambdaExpression Filter, string Name)> Items = new();
    readonly ConcurrentDictionary<Type, Func<object, bool>[]> compiled = new();
    /// <summary>
    /// The join position argument is ignored and the filter is only stored, whereas SqlSugar uses
    /// it to place a filter on a joined table either in the join's ON part or in WHERE.
    /// </summary>
    public QueryFilterProvider AddTableFilter<T>(Expression<Func<T, bool>> expression, FilterJoinPosition filterJoinType = FilterJoinPosition.On)
    { lock (Items) { Items.Add((typeof(T), expression, null)); compiled.Clear(); } return this; }
    public QueryFilterProvider AddTableFilter(Type type, LambdaExpression expression, FilterJoinPosition filterJoinType = FilterJoinPosition.On)
    { lock (Items) { Items.Add((type, expression, null)); compiled.Clear(); } return this; }
    public QueryFilterProvider AddTableFilterIF<T>(bool isAppendFilter, Expression<Func<T, bool>> expression) => isAppendFilter ? AddTableFilter(expression) : this;
    public QueryFilterProvider Add(TableFilterItem<object> filter) { lock (Items) { Items.Add((filter.Type, filter.Expression, filter.FilterName)); compiled.Clear(); } return this; }
    public void Clear() { lock (Items) { Items.Clear(); compiled.Clear(); } }
    public void Clear<T>() { lock (Items) { Items.RemoveAll(u => u.Type == typeof(T)); compiled.Clear(); } }
    /// <summary>
    /// ClearAndBackup keeps no copy and Restore does nothing, so filters removed this way do not
    /// come back, unlike SqlSugar, where Restore puts the backed-up filters back.
    /// </summary>
    public void ClearAndBackup() => Clear();
    public void Restore() { }
    internal List<LambdaExpression> Lambdas(Type t) { lock (Items) return Items.Where(i => i.Type.IsAssignableFrom(t)).Select(i => i.Filter).ToList(); }
    internal Func<object, bool>[] For(Type t) => compiled.GetOrAdd(t, x =>
    {
        lock (Items) return Items.Where(i => i.Type.IsAssignableFrom(x)).Select(i => Compiler.Predicate(i.Filter)).ToArray();
    });
}

public enum FilterJoinPosition { On, Where }

public class TableFilterItem<T>
{
    public TableFilterItem(Expression<Func<T, bool>> expression, bool isJoinOn = false) { Type = typeof(T); Expression = expression; }
    public TableFilterItem(Type entityType, LambdaExpression expression, bool isJoinOn = false) { Type = entityType; Expression = expression; }
    public string FilterName { get; set; }
    public Type Type { get; set; }
    public LambdaExpression Expression { get; set; }
}

/// <summary>The events and filters of one config of a client.</summary>
internal sealed class DbShared
{
    internal ConnectionConfig Config;
    internal readonly AopProvider Aop = new();
    internal readonly QueryFilterProvider Filter = new();
    internal DbShared(ConnectionConfig c)
    {
        Config = c;
        if (c.AopEvents is { } e)
        {
            Aop.OnLogExecuting = e.OnLogExecuting; Aop.OnLogExecuted = e.OnLogExecuted; Aop.OnError = e.OnError;
            Aop.DataExecuting = e.DataExecuting; Aop.DataExecuted = e.DataExecuted;
        }
    }
    internal DbShared CopyFrom(DbShared o)
    {
        foreach (var p in typeof(AopProvider).GetProperties()) p.SetValue(Aop, p.GetValue(o.Aop));
        lock (o.Filter.Items) Filter.Items.AddRange(o.Filter.Items);
        return this;
    }
}

/// <summary>Values kept per async call flow (the client of a scope).</summary>
public static class CallContextAsync<T>
{
    static ConcurrentDictionary<string, AsyncLocal<T>> state = new();
    public static void SetData(string name, T data) => state.GetOrAdd(name, _ => new AsyncLocal<T>()).Value = data;
    public static T GetData(string name) => state.TryGetValue(name, out var data) ? data.Value : default;
}

public interface ITenant
{
    void BeginTran();
    void CommitTran();
    void RollbackTran();
    Task BeginTranAsync();
    Task CommitTranAsync();
    Task RollbackTranAsync();
    DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null);
    Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null);
    DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null);
    SqlSugarProvider GetConnection(object configId);
    SqlSugarScopeProvider GetConnectionScope(object configId);
    SqlSugarProvider GetConnectionWithAttr<T>();
    SqlSugarScopeProvider GetConnectionScopeWithAttr<T>();
    bool IsAnyConnection(object configId);
    void AddConnection(ConnectionConfig connection);
    void RemoveConnection(object configId);
    void ChangeDatabase(object configId);
    void ChangeDatabase(Func<ConnectionConfig, bool> changeExpression);
    ConnectionConfig CurrentConnectionConfig { get; set; }
    ISugarQueryable<T> QueryableWithAttr<T>();
    IInsertable<T> InsertableWithAttr<T>(T insertObj) where T : class, new();
    IInsertable<T> InsertableWithAttr<T>(List<T> insertObjs) where T : class, new();
    IUpdateable<T> UpdateableWithAttr<T>(T updateObj) where T : class, new();
    IUpdateable<T> UpdateableWithAttr<T>(List<T> updateObjs) where T : class, new();
    IUpdateable<T> UpdateableWithAttr<T>() where T : class, new();
    IDeleteable<T> DeleteableWithAttr<T>(T deleteObj) where T : class, new();
    IDeleteable<T> DeleteableWithAttr<T>() where T : class, new();
}

/// <summary>A client of one or more connections (one per config id) for one async flow.</summary>
public class SqlSugarClient : SugarContext, ITenant
{
    internal readonly List<ConnectionConfig> Configs;
    internal readonly ConcurrentDictionary<string, DbShared> Shared;
    readonly ConcurrentDictionary<string, SqlSugarProvider> providers = new();
    internal ConnectionConfig Current;
    internal int TenantDepth;
    internal bool TenantTran => TenantDepth > 0;
    internal SqlSugarScope Scope;
    /// <summary>The client this one was copied from (CopyNew): its writes wait for that client's transaction to end.</summary>
    internal SqlSugarClient CopyOf;

    public SqlSugarClient(ConnectionConfig config) : this(new List<ConnectionConfig> { config }) { }
    public SqlSugarClient(ConnectionConfig config, Action<SqlSugarClient> configAction) : this(new List<ConnectionConfig> { config }, configAction) { }
    public SqlSugarClient(List<ConnectionConfig> configs, Action<SqlSugarClient> configAction = null)
        : this(configs, new ConcurrentDictionary<string, DbShared>(), null) { configAction?.Invoke(this); }
    internal SqlSugarClient(List<ConnectionConfig> configs, ConcurrentDictionary<string, DbShared> shared, SqlSugarScope scope)
    {
        Configs = configs; Shared = shared; Scope = scope; Current = configs[0];
        if (configs.FirstOrDefault(c => c.ConfigureExternalServices != null) is { } ext) EntityMaintenance.External = ext.ConfigureExternalServices;
    }

    internal override SqlSugarProvider P => Provider(Current.ConfigId);
    internal static string Key(object configId) => configId?.ToString() ?? "";

    internal SqlSugarProvider Provider(object configId)
    {
        var key = Key(configId);
        return providers.GetOrAdd(key, k =>
        {
            ConnectionConfig cfg;
            lock (Configs) cfg = Configs.FirstOrDefault(c => Key(c.ConfigId) == k) ?? throw new SqlSugarException($"ConfigId {k} not found");
            var p = new SqlSugarProvider(this, Shared.GetOrAdd(k, _ => new DbShared(cfg)));
            if (TenantTran) p.BeginTranCore();
            return p;
        });
    }

    public override ITenant AsTenant() => (ITenant)Scope ?? this;
    public new ConnectionConfig CurrentConnectionConfig { get => Current; set => Current = value; }

    public void BeginTran() { TenantDepth++; foreach (var p in providers.Values) p.BeginTranCore(); }
    public void CommitTran() { if (TenantDepth > 0) TenantDepth--; foreach (var p in providers.Values) p.CommitTranCore(); }
    public void RollbackTran() { TenantDepth = 0; foreach (var p in providers.Values) p.RollbackTranCore(); }
    /// <summary>
    /// The async transaction methods run the synchronous ones and return a completed task, so
    /// nothing on the connection is awaited, unlike SqlSugar's own async versions.
    /// </summary>
    public Task BeginTranAsync() { BeginTran(); return Task.CompletedTask; }
    public Task CommitTranAsync() { CommitTran(); return Task.CompletedTask; }
    public Task RollbackTranAsync() { RollbackTran(); return Task.CompletedTask; }
    public DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null) => Tran.Use(this, () => { action(); return true; }, errorCallBack);
    public DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null) => Tran.Use(this, action, errorCallBack);
    public Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null) => Tran.UseAsync(this, action, errorCallBack);
    public SqlSugarProvider GetConnection(object configId) => Provider(configId);
    public SqlSugarScopeProvider GetConnectionScope(object configId) => new(Scope, this, configId);
    public SqlSugarProvider GetConnectionWithAttr<T>() => Provider(ConfigOf(typeof(T)));
    public SqlSugarScopeProvider GetConnectionScopeWithAttr<T>() => GetConnectionScope(ConfigOf(typeof(T)));
    internal object ConfigOf(Type t) => (t.GetCustomAttributes(typeof(TenantAttribute), true).FirstOrDefault() as TenantAttribute)?.configId ?? Configs[0].ConfigId;
    public bool IsAnyConnection(object configId) { lock (Configs) return Configs.Any(c => Key(c.ConfigId) == Key(configId)); }
    public void AddConnection(ConnectionConfig connection) { lock (Configs) if (!Configs.Any(c => Key(c.ConfigId) == Key(connection.ConfigId))) Configs.Add(connection); }
    public void RemoveConnection(object configId) { lock (Configs) Configs.RemoveAll(c => Key(c.ConfigId) == Key(configId)); providers.TryRemove(Key(configId), out _); }
    public void ChangeDatabase(object configId) { lock (Configs) Current = Configs.First(c => Key(c.ConfigId) == Key(configId)); }
    public void ChangeDatabase(Func<ConnectionConfig, bool> changeExpression) { lock (Configs) Current = Configs.First(changeExpression); }
    public ISugarQueryable<T> QueryableWithAttr<T>() => GetConnectionWithAttr<T>().Queryable<T>();
    public IInsertable<T> InsertableWithAttr<T>(T insertObj) where T : class, new() => GetConnectionWithAttr<T>().Insertable(insertObj);
    public IInsertable<T> InsertableWithAttr<T>(List<T> insertObjs) where T : class, new() => GetConnectionWithAttr<T>().Insertable(insertObjs);
    public IUpdateable<T> UpdateableWithAttr<T>(T updateObj) where T : class, new() => GetConnectionWithAttr<T>().Updateable(updateObj);
    public IUpdateable<T> UpdateableWithAttr<T>(List<T> updateObjs) where T : class, new() => GetConnectionWithAttr<T>().Updateable(updateObjs);
    public IUpdateable<T> UpdateableWithAttr<T>() where T : class, new() => GetConnectionWithAttr<T>().Updateable<T>();
    public IDeleteable<T> DeleteableWithAttr<T>(T deleteObj) where T : class, new() => GetConnectionWithAttr<T>().Deleteable(deleteObj);
    public IDeleteable<T> DeleteableWithAttr<T>() where T : class, new() => GetConnectionWithAttr<T>().Deleteable<T>();
}

/// <summary>A thread-safe root: each async flow gets its own SqlSugarClient, set up by the config action.</summary>
public class SqlSugarScope : SugarContext, ITenant
{
    readonly List<ConnectionConfig> configs;
    readonly Action<SqlSugarClient> configAction;
    readonly string key = Guid.NewGuid().ToString();
    public SqlSugarScope(ConnectionConfig config) : this(new List<ConnectionConfig> { config }) { }
    public SqlSugarScope(ConnectionConfig config, Action<SqlSugarClient> configAction) : this(new List<ConnectionConfig> { config }, configAction) { }
    public SqlSugarScope(List<ConnectionConfig> configs, Action<SqlSugarClient> configAction = null)
    {
        this.configs = configs; this.configAction = configAction;
        _ = ScopedContext;
    }

    /// <summary>The client of the current async flow.</summary>
    public SqlSugarClient ScopedContext
    {
        get
        {
            var c = CallContextAsync<SqlSugarClient>.GetData(key);
            if (c == null)
            {
                c = new SqlSugarClient(configs, new ConcurrentDictionary<string, DbShared>(), this);
                CallContextAsync<SqlSugarClient>.SetData(key, c);
                configAction?.Invoke(c);
            }
            return c;
        }
    }
    internal override SqlSugarProvider P => ScopedContext.P;
    public override ITenant AsTenant() => this;
    public new ConnectionConfig CurrentConnectionConfig { get => ScopedContext.Current; set => ScopedContext.Current = value; }
    public void BeginTran() => ScopedContext.BeginTran();
    public void CommitTran() => ScopedContext.CommitTran();
    public void RollbackTran() => ScopedContext.RollbackTran();
    public Task BeginTranAsync() { BeginTran(); return Task.CompletedTask; }
    public Task CommitTranAsync() { CommitTran(); return Task.CompletedTask; }
    public Task RollbackTranAsync() { RollbackTran(); return Task.CompletedTask; }
    public DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null) => ScopedContext.UseTran(action, errorCallBack);
    public DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null) => ScopedContext.UseTran(action, errorCallBack);
    public Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null) => ScopedContext.UseTranAsync(action, errorCallBack);
    public SqlSugarProvider GetConnection(object configId) => ScopedContext.Provider(configId);
    public SqlSugarScopeProvider GetConnectionScope(object configId) { ScopedContext.Provider(configId); return new(this, null, configId); }
    public SqlSugarProvider GetConnectionWithAttr<T>() => ScopedContext.GetConnectionWithAttr<T>();
    public SqlSugarScopeProvider GetConnectionScopeWithAttr<T>() => GetConnectionScope(ScopedContext.ConfigOf(typeof(T)));
    public bool IsAnyConnection(object configId) => ScopedContext.IsAnyConnection(configId);
    public void AddConnection(ConnectionConfig connection) => ScopedContext.AddConnection(connection);
    public void RemoveConnection(object configId) => ScopedContext.RemoveConnection(configId);
    public void ChangeDatabase(object configId) => ScopedContext.ChangeDatabase(configId);
    public void ChangeDatabase(Func<ConnectionConfig, bool> changeExpression) => ScopedContext.ChangeDatabase(changeExpression);
    public ISugarQueryable<T> QueryableWithAttr<T>() => ScopedContext.QueryableWithAttr<T>();
    public IInsertable<T> InsertableWithAttr<T>(T insertObj) where T : class, new() => ScopedContext.InsertableWithAttr(insertObj);
    public IInsertable<T> InsertableWithAttr<T>(List<T> insertObjs) where T : class, new() => ScopedContext.InsertableWithAttr(insertObjs);
    public IUpdateable<T> UpdateableWithAttr<T>(T updateObj) where T : class, new() => ScopedContext.UpdateableWithAttr(updateObj);
    public IUpdateable<T> UpdateableWithAttr<T>(List<T> updateObjs) where T : class, new() => ScopedContext.UpdateableWithAttr(updateObjs);
    public IUpdateable<T> UpdateableWithAttr<T>() where T : class, new() => ScopedContext.UpdateableWithAttr<T>();
    public IDeleteable<T> DeleteableWithAttr<T>(T deleteObj) where T : class, new() => ScopedContext.DeleteableWithAttr(deleteObj);
    public IDeleteable<T> DeleteableWithAttr<T>() where T : class, new() => ScopedContext.DeleteableWithAttr<T>();
}

/// <summary>One config of a scope: resolves to the provider of that config in the current async flow.</summary>
public class SqlSugarScopeProvider : SugarContext
{
    readonly SqlSugarScope scope; readonly SqlSugarClient client; readonly object configId;
    internal SqlSugarScopeProvider(SqlSugarScope scope, SqlSugarClient client, object configId) { this.scope = scope; this.client = client; this.configId = configId; }
    internal override SqlSugarProvider P => (scope?.ScopedContext ?? client).Provider(configId);
    public override ITenant AsTenant() => (ITenant)scope ?? client;
}

internal static class Tran
{
    internal static DbResult<T> Use<T>(ITenant t, Func<T> action, Action<Exception> errorCallBack)
    {
        var r = new DbResult<T>();
        try { t.BeginTran(); r.Data = action(); t.CommitTran(); r.IsSuccess = true; }
        catch (Exception ex) { r.ErrorException = ex; r.ErrorMessage = ex.Message; t.RollbackTran(); errorCallBack?.Invoke(ex); }
        return r;
    }
    internal static async Task<DbResult<bool>> UseAsync(ITenant t, Func<Task> action, Action<Exception> errorCallBack)
    {
        var r = new DbResult<bool>();
        try { t.BeginTran(); await action(); t.CommitTran(); r.IsSuccess = r.Data = true; }
        catch (Exception ex) { r.ErrorException = ex; r.ErrorMessage = ex.Message; t.RollbackTran(); errorCallBack?.Invoke(ex); }
        return r;
    }
}

/// <summary>A unit of work: a transaction that commits on Commit and rolls back on Dispose without it.</summary>
public class SugarUnitOfWork : IDisposable
{
    public ISqlSugarClient Db { get; internal set; }
    public ITenant Tenant { get; internal set; }
    public bool IsTran { get; internal set; }
    public bool IsCommit { get; internal set; }
    public bool IsClose { get; internal set; }
    internal SugarUnitOfWork(ISqlSugarClient db, bool isTran)
    {
        Db = db; Tenant = db.AsTenant(); IsTran = isTran;
        if (isTran) Tenant.BeginTran();
    }
    public SimpleClient<T> GetRepository<T>() where T : class, new() => new(Db);
    public bool Commit()
    {
        if (IsTran && !IsCommit) Tenant.CommitTran();
        IsCommit = true;
        return true;
    }
    public void Dispose()
    {
        if (IsTran && !IsCommit && !IsClose) Tenant.RollbackTran();
        IsClose = true;
    }
}

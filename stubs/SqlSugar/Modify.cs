// Stand-in for SqlSugar: inserts, updates, deletes, upserts (Storageable), bulk copy (Fastest) and navigation inserts,
// written to SQLite with parameters; Aop.DataExecuting sees every column of every entity written.
using System.Linq.Expressions;

namespace SqlSugar;

internal static class Write
{
    /// <summary>Member names of x => x.A, x => new { x.A, x.B }, x => new object[] { x.A }.</summary>
    internal static List<string> Names(LambdaExpression e)
    {
        var body = e.Body is UnaryExpression u ? u.Operand : e.Body;
        IEnumerable<Expression> parts = body switch
        {
            NewExpression n => n.Arguments,
            NewArrayExpression a => a.Expressions,
            MemberInitExpression mi => mi.Bindings.OfType<MemberAssignment>().Select(b => b.Expression),
            _ => new[] { body },
        };
        return parts.Select(p => p is UnaryExpression pu ? pu.Operand : p).OfType<MemberExpression>().Select(m => m.Member.Name).ToList();
    }

    static void Aop(SqlSugarProvider p, EntityInfo e, object item, DataFilterType kind)
    {
        var aop = p.Shared.Aop.DataExecuting;
        if (aop == null) return;
        foreach (var c in e.Columns.Where(c => c.Navigat == null))
            aop(c.GetValue(item), new DataFilterModel { OperationType = kind, EntityColumnInfo = c, EntityValue = item, EntityInfo = e });
    }
    static void After(SqlSugarProvider p, EntityInfo e, object item, DataFilterType kind) =>
        p.Shared.Aop.DataExecuted?.Invoke(item, new DataAfterModel { OperationType = kind, EntityInfo = e, EntityValue = item, EntityColumnInfos = e.Columns });

    static bool Included(EntityColumnInfo c, HashSet<string> only, HashSet<string> ignore) =>
        (only == null || only.Contains(c.PropertyName) || only.Contains(c.DbColumnName)) && (ignore == null || !ignore.Contains(c.PropertyName) && !ignore.Contains(c.DbColumnName));

    internal static int Insert(SqlSugarProvider p, EntityInfo e, IEnumerable<object> items, string table, HashSet<string> only, HashSet<string> ignore, bool ignoreNull = false, List<long> ids = null) =>
        p.Retry(e, table, () => p.Batch(() => InsertCore(p, e, items, table, only, ignore, ignoreNull, ids)));
    static int InsertCore(SqlSugarProvider p, EntityInfo e, IEnumerable<object> items, string table, HashSet<string> only, HashSet<string> ignore, bool ignoreNull, List<long> ids)
    {
        table = p.Table(e, table);
        int n = 0;
        foreach (var item in items)
        {
            Aop(p, e, item, DataFilterType.InsertByObject);
            var cols = e.DbColumns.Where(c => !c.IsIdentity && !c.IsOnlyIgnoreInsert && Included(c, only, ignore) && !(ignoreNull && c.GetValue(item) == null)).ToList();
            var pars = cols.Select((c, i) => new SugarParameter("@p" + i, DbValue.ToDb(c.GetValue(item), c.IsJson))).ToList();
            var sql = cols.Count == 0 ? $"INSERT INTO {SqlSugarProvider.Q(table)} DEFAULT VALUES"
                : $"INSERT INTO {SqlSugarProvider.Q(table)} ({string.Join(",", cols.Select(c => SqlSugarProvider.Q(c.DbColumnName)))}) VALUES ({string.Join(",", pars.Select(x => x.ParameterName))})";
            n += p.Exec(sql, pars);
            if (e.DbColumns.FirstOrDefault(c => c.IsIdentity) is { } id)
            {
                var v = Convert.ToInt64(p.Scalar("SELECT last_insert_rowid()"));
                id.Set(item, v); ids?.Add(v);
            }
            else if (ids != null && e.Keys.FirstOrDefault() is { } k && k.GetValue(item) is { } kv && DbValue.IsSimple(kv.GetType()) && kv is not string) ids.Add(Convert.ToInt64(kv));
            After(p, e, item, DataFilterType.InsertByObject);
        }
        return n;
    }

    internal static int Update(SqlSugarProvider p, EntityInfo e, IEnumerable<object> items, string table, HashSet<string> only, HashSet<string> ignore, List<string> whereCols, bool ignoreNull = false, Func<object, bool> rowFilter = null) =>
        p.Retry(e, table, () => p.Batch(() => UpdateCore(p, e, items, table, only, ignore, whereCols, ignoreNull, rowFilter)));
    static int UpdateCore(SqlSugarProvider p, EntityInfo e, IEnumerable<object> items, string table, HashSet<string> only, HashSet<string> ignore, List<string> whereCols, bool ignoreNull, Func<object, bool> rowFilter)
    {
        table = p.Table(e, table);
        var keys = whereCols?.Count > 0 ? whereCols.Select(w => e.Column(w) ?? throw new SqlSugarException($"{e.EntityName}: no column {w}")).ToList() : e.Keys;
        if (keys.Count == 0) throw new SqlSugarException($"{e.EntityName} has no primary key: updates need one or WhereColumns");
        HashSet<long> allowed = null;
        if (rowFilter != null) allowed = p.LoadRows(e, table).Where(r => rowFilter(r.Item)).Select(r => r.RowId).ToHashSet();
        int n = 0;
        foreach (var item in items)
        {
            Aop(p, e, item, DataFilterType.UpdateByObject);
            var cols = e.DbColumns.Where(c => !c.IsPrimarykey && !c.IsIdentity && !c.IsOnlyIgnoreUpdate && !keys.Contains(c) && Included(c, only, ignore) && !(ignoreNull && c.GetValue(item) == null)).ToList();
            if (cols.Count == 0) continue;
            var pars = cols.Select((c, i) => new SugarParameter("@p" + i, DbValue.ToDb(c.GetValue(item), c.IsJson))).ToList();
            var where = keys.Select((k, i) => { pars.Add(new SugarParameter("@k" + i, DbValue.ToDb(k.GetValue(item), k.IsJson))); return $"{SqlSugarProvider.Q(k.DbColumnName)} = @k{i}"; }).ToList();
            if (allowed != null) where.Add($"rowid IN ({string.Join(",", allowed.DefaultIfEmpty(-1))})");
            n += p.Exec($"UPDATE {SqlSugarProvider.Q(table)} SET {string.Join(",", cols.Select((c, i) => $"{SqlSugarProvider.Q(c.DbColumnName)} = @p{i}"))} WHERE {string.Join(" AND ", where)}", pars);
            After(p, e, item, DataFilterType.UpdateByObject);
        }
        return n;
    }

    internal static int Delete(SqlSugarProvider p, EntityInfo e, IEnumerable<object> items, string table) =>
        p.Retry(e, table, () => p.Batch(() => DeleteCore(p, e, items, table)));
    static int DeleteCore(SqlSugarProvider p, EntityInfo e, IEnumerable<object> items, string table)
    {
        table = p.Table(e, table);
        if (e.Keys.Count == 0) throw new SqlSugarException($"{e.EntityName} has no primary key: deletes need one");
        int n = 0;
        foreach (var item in items)
        {
            Aop(p, e, item, DataFilterType.DeleteByObject);
            var pars = e.Keys.Select((k, i) => new SugarParameter("@k" + i, DbValue.ToDb(k.GetValue(item), k.IsJson))).ToList();
            n += p.Exec($"DELETE FROM {SqlSugarProvider.Q(table)} WHERE {string.Join(" AND ", e.Keys.Select((k, i) => $"{SqlSugarProvider.Q(k.DbColumnName)} = @k{i}"))}", pars);
        }
        return n;
    }

    /// <summary>The SQL conditions of a write and the pushable parts of its expression conditions.</summary>
    internal static (string Sql, List<SugarParameter> Pars) Conditions(EntityInfo e, List<(string Sql, List<SugarParameter> Pars)> sql, List<LambdaExpression> exprs)
    {
        var pars = sql.SelectMany(w => w.Pars).ToList();
        var parts = sql.Select(w => "(" + w.Sql + ")").ToList();
        foreach (var x in exprs) if (Pushdown.Sql(x, x.Parameters[0], e, pars) is { } s) parts.Add("(" + s + ")");
        return (parts.Count == 0 ? null : string.Join(" AND ", parts), pars);
    }

    /// <summary>Rows (with rowids) of the table for which every condition holds.</summary>
    internal static List<(long RowId, object Item)> Match(SqlSugarProvider p, EntityInfo e, string table, List<Func<object, bool>> wheres) =>
        p.LoadRows(e, table).Where(r => wheres.All(w => w(r.Item))).ToList();

    internal static int ByRowIds(SqlSugarProvider p, string table, IEnumerable<long> ids, Func<string, string> sql, List<SugarParameter> pars = null)
    {
        int n = 0;
        foreach (var chunk in ids.Chunk(500)) n += p.Exec(sql($"rowid IN ({string.Join(",", chunk)})"), pars);
        return n;
    }
}

public interface IInsertable<T>
{
    IInsertable<T> AS(string tableName);
    IInsertable<T> InsertColumns(Expression<Func<T, object>> columns);
    IInsertable<T> InsertColumns(params string[] columns);
    IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns);
    IInsertable<T> IgnoreColumns(params string[] columns);
    IInsertable<T> IgnoreColumns(bool ignoreNullColumn, bool isOffIdentity = false);
    IInsertable<T> SplitTable();
    IInsertable<T> PageSize(int pageSize);
    IInsertable<T> UseParameter();
    IInsertable<T> OffIdentity();
    IInsertable<T> EnableDiffLogEvent(object businessData = null);
    IInsertable<T> CallEntityMethod(Expression<Action<T>> method);
    int ExecuteCommand();
    Task<int> ExecuteCommandAsync();
    Task<int> ExecuteCommandAsync(CancellationToken token);
    int ExecuteReturnIdentity();
    Task<int> ExecuteReturnIdentityAsync();
    long ExecuteReturnBigIdentity();
    Task<long> ExecuteReturnBigIdentityAsync();
    T ExecuteReturnEntity();
    Task<T> ExecuteReturnEntityAsync();
    bool ExecuteCommandIdentityIntoEntity();
    Task<bool> ExecuteCommandIdentityIntoEntityAsync();
    long ExecuteReturnSnowflakeId();
    Task<long> ExecuteReturnSnowflakeIdAsync();
    List<long> ExecuteReturnSnowflakeIdList();
    Task<List<long>> ExecuteReturnSnowflakeIdListAsync();
}

public class Insertable<T> : IInsertable<T> where T : class, new()
{
    readonly SqlSugarProvider p; readonly List<T> items; string table; HashSet<string> only, ignore; bool ignoreNull;
    readonly List<Action<T>> calls = new();
    internal Insertable(SqlSugarProvider p, List<T> items) { this.p = p; this.items = items ?? new(); }
    public IInsertable<T> AS(string tableName) { table = tableName; return this; }
    public IInsertable<T> InsertColumns(Expression<Func<T, object>> columns) { only = Write.Names(columns).ToHashSet(); return this; }
    public IInsertable<T> InsertColumns(params string[] columns) { only = columns.ToHashSet(StringComparer.OrdinalIgnoreCase); return this; }
    public IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns) { ignore = Write.Names(columns).ToHashSet(); return this; }
    public IInsertable<T> IgnoreColumns(params string[] columns) { ignore = columns.ToHashSet(StringComparer.OrdinalIgnoreCase); return this; }
    /// <summary>
    /// Only ignoreNullColumn is kept; isOffIdentity is dropped. Identity columns are therefore
    /// always left out of the insert, even where SqlSugar would write the entity's own value.
    /// </summary>
    public IInsertable<T> IgnoreColumns(bool ignoreNullColumn, bool isOffIdentity = false) { ignoreNull = ignoreNullColumn; return this; }
    /// <summary>
    /// SplitTable, PageSize and UseParameter only return this in this stub. Rows always go to the
    /// one table named by AS or the entity, one parameterized statement per item. SqlSugar, by
    /// contrast, sends split entities to their sub-tables by the split field and batches inserts by
    /// page size.
    /// </summary>
    public IInsertable<T> SplitTable() => this;
    public IInsertable<T> PageSize(int pageSize) => this;
    public IInsertable<T> UseParameter() => this;
    /// <summary>
    /// OffIdentity has no effect here: InsertCore always skips identity columns and takes the new
    /// value from last_insert_rowid. In SqlSugar, OffIdentity makes the insert write the identity
    /// value already set on the entity.
    /// </summary>
    public IInsertable<T> OffIdentity() => this;
    /// <summary>
    /// EnableDiffLogEvent is ignored in this stub, so no diff log is raised for the insert, unlike
    /// SqlSugar, which reports the written data to its diff log event.
    /// </summary>
    public IInsertable<T> EnableDiffLogEvent(object businessData = null) => this;
    public IInsertable<T> CallEntityMethod(Expression<Action<T>> method) { var f = method.Compile(); calls.Add(f); return this; }
    int Run(List<long> ids = null)
    {
        foreach (var i in items) foreach (var c in calls) c(i);
        return Write.Insert(p, EntityMaintenance.Get(typeof(T)), items, table, only, ignore, ignoreNull, ids);
    }
    public int ExecuteCommand() => Run();
    public Task<int> ExecuteCommandAsync() => Task.FromResult(Run());
    public Task<int> ExecuteCommandAsync(CancellationToken token) => Task.FromResult(Run());
    public long ExecuteReturnBigIdentity() { var ids = new List<long>(); Run(ids); return ids.LastOrDefault(); }
    public Task<long> ExecuteReturnBigIdentityAsync() => Task.FromResult(ExecuteReturnBigIdentity());
    public int ExecuteReturnIdentity() => (int)ExecuteReturnBigIdentity();
    public Task<int> ExecuteReturnIdentityAsync() => Task.FromResult(ExecuteReturnIdentity());
    public T ExecuteReturnEntity() { Run(); return items.FirstOrDefault(); }
    public Task<T> ExecuteReturnEntityAsync() => Task.FromResult(ExecuteReturnEntity());
    public bool ExecuteCommandIdentityIntoEntity() => Run() > 0;
    public Task<bool> ExecuteCommandIdentityIntoEntityAsync() => Task.FromResult(ExecuteCommandIdentityIntoEntity());
    public long ExecuteReturnSnowflakeId() => ExecuteReturnSnowflakeIdList().FirstOrDefault();
    public Task<long> ExecuteReturnSnowflakeIdAsync() => Task.FromResult(ExecuteReturnSnowflakeId());
    public List<long> ExecuteReturnSnowflakeIdList()
    {
        var key = EntityMaintenance.Get(typeof(T)).Keys.FirstOrDefault(k => k.UnderType == typeof(long));
        if (key != null) foreach (var i in items) if (Equals(key.GetValue(i), 0L)) key.Set(i, SnowFlakeSingle.Instance.NextId());
        var ids = new List<long>(); Run(ids); return ids;
    }
    public Task<List<long>> ExecuteReturnSnowflakeIdListAsync() => Task.FromResult(ExecuteReturnSnowflakeIdList());
}

/// <summary>Increasing unique 64-bit ids (timestamp, then a sequence).</summary>
public class SnowFlakeSingle
{
    public static readonly SnowFlakeSingle Instance = new();
    public static int WorkId { get; set; } = 1;
    static readonly object gate = new(); long last;
    public long NextId()
    {
        lock (gate)
        {
            var id = (DateTime.UtcNow.Ticks - 630822816000000000L) / 10000 << 22 | (long)(WorkId & 0x3FF) << 12;
            last = id > last ? id : last + 1;
            return last;
        }
    }
}

public interface IUpdateable<T> where T : class, new()
{
    IUpdateable<T> AS(string tableName);
    IUpdateable<T> SplitTable();
    IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns);
    IUpdateable<T> UpdateColumns(params string[] columns);
    IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> columns);
    IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, params string[] columns);
    IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns);
    IUpdateable<T> IgnoreColumns(params string[] columns);
    IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns, bool isOffIdentity = false, bool ignoreAllDefaultValue = false);
    IUpdateable<T> IgnoreColumnsIF(bool isIgnore, Expression<Func<T, object>> columns);
    IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns);
    IUpdateable<T> WhereColumns(params string[] columns);
    IUpdateable<T> Where(Expression<Func<T, bool>> expression);
    IUpdateable<T> Where(string whereSql, object parameters = null);
    IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);
    IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns);
    IUpdateable<T> SetColumns(Expression<Func<T, object>> filedNameExpression, object fieldValue);
    IUpdateable<T> SetColumns(string fieldName, object fieldValue);
    IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, T>> columns);
    IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns);
    IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> filedNameExpression, object fieldValue);
    IUpdateable<T> EnableDiffLogEvent(object businessData = null);
    IUpdateable<T> CallEntityMethod(Expression<Action<T>> method);
    IUpdateable<T> PageSize(int pageSize);
    int ExecuteCommand();
    Task<int> ExecuteCommandAsync();
    Task<int> ExecuteCommandAsync(CancellationToken token);
    bool ExecuteCommandHasChange();
    Task<bool> ExecuteCommandHasChangeAsync();
}

public class Updateable<T> : IUpdateable<T> where T : class, new()
{
    readonly SqlSugarProvider p; readonly List<T> items; string table; HashSet<string> only, ignore; bool ignoreNull;
    readonly List<string> whereCols = new();
    readonly List<Func<object, bool>> wheres = new();
    readonly List<LambdaExpression> whereExprs = new();
    readonly List<(string Sql, List<SugarParameter> Pars)> whereSql = new();
    readonly List<(EntityColumnInfo Col, Func<object, object> Value)> sets = new();
    readonly List<Action<T>> calls = new();
    static EntityInfo E => EntityMaintenance.Get(typeof(T));
    internal Updateable(SqlSugarProvider p, List<T> items) { this.p = p; this.items = items; }
    public IUpdateable<T> AS(string tableName) { table = tableName; return this; }
    /// <summary>
    /// SplitTable only returns this, so updates go to the single table named by AS or the entity,
    /// not to the date-split sub-tables SqlSugar would pick.
    /// </summary>
    public IUpdateable<T> SplitTable() => this;
    public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns) { (only ??= new()).UnionWith(Write.Names(columns)); return this; }
    public IUpdateable<T> UpdateColumns(params string[] columns) { (only ??= new(StringComparer.OrdinalIgnoreCase)).UnionWith(columns); return this; }
    public IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> columns) => isUpdateColumns ? UpdateColumns(columns) : this;
    public IUpdateable<T> UpdateColumnsIF(bool isUpdateColumns, params string[] columns) => isUpdateColumns ? UpdateColumns(columns) : this;
    public IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns) { (ignore ??= new()).UnionWith(Write.Names(columns)); return this; }
    public IUpdateable<T> IgnoreColumns(params string[] columns) { (ignore ??= new(StringComparer.OrdinalIgnoreCase)).UnionWith(columns); return this; }
    /// <summary>
    /// ignoreAllDefaultValue and isOffIdentity are ignored here; only null values are skipped. In
    /// SqlSugar, ignoreAllDefaultValue also leaves out columns holding their type's default value.
    /// </summary>
    public IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns, bool isOffIdentity = false, bool ignoreAllDefaultValue = false) { ignoreNull = ignoreAllNullColumns; return this; }
    public IUpdateable<T> IgnoreColumnsIF(bool isIgnore, Expression<Func<T, object>> columns) => isIgnore ? IgnoreColumns(columns) : this;
    public IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns) { whereCols.AddRange(Write.Names(columns)); return this; }
    public IUpdateable<T> WhereColumns(params string[] columns) { whereCols.AddRange(columns); return this; }
    public IUpdateable<T> Where(Expression<Func<T, bool>> expression) { wheres.Add(Compiler.Predicate(expression)); whereExprs.Add(expression); return this; }
    public IUpdateable<T> Where(string whereSql, object parameters = null) { this.whereSql.Add((whereSql, SqlSugarProvider.Params(parameters))); return this; }
    EntityColumnInfo Col(string name) => E.Column(name) ?? throw new SqlSugarException($"{typeof(T).Name}: no column {name}");
    public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
    {
        if (columns.Body is not MemberInitExpression mi) throw new NotSupportedException("SetColumns needs it => new T { .. }");
        foreach (var b in mi.Bindings.OfType<MemberAssignment>())
        {
            var f = Compiler.Compile(Expression.Lambda(b.Expression, columns.Parameters));
            sets.Add((Col(b.Member.Name), o => f(new[] { o }, null)));
        }
        return this;
    }
    public IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns)
    {
        void Add(Expression e)
        {
            if (e.NodeType == ExpressionType.AndAlso) { Add(((BinaryExpression)e).Left); Add(((BinaryExpression)e).Right); return; }
            if (e is not BinaryExpression { NodeType: ExpressionType.Equal } eq) throw new NotSupportedException("SetColumns needs it => it.A == value");
            var left = eq.Left is UnaryExpression u ? u.Operand : eq.Left;
            var f = Compiler.Compile(Expression.Lambda(eq.Right, columns.Parameters));
            sets.Add((Col(((MemberExpression)left).Member.Name), o => f(new[] { o }, null)));
        }
        Add(columns.Body);
        return this;
    }
    public IUpdateable<T> SetColumns(Expression<Func<T, object>> filedNameExpression, object fieldValue) { sets.Add((Col(Write.Names(filedNameExpression)[0]), _ => fieldValue)); return this; }
    public IUpdateable<T> SetColumns(string fieldName, object fieldValue) { sets.Add((Col(fieldName), _ => fieldValue)); return this; }
    public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, T>> columns) => isUpdateColumns ? SetColumns(columns) : this;
    public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns) => isUpdateColumns ? SetColumns(columns) : this;
    public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, object>> filedNameExpression, object fieldValue) => isUpdateColumns ? SetColumns(filedNameExpression, fieldValue) : this;
    /// <summary>
    /// EnableDiffLogEvent is ignored in this stub, so no diff log is raised for the update, unlike
    /// SqlSugar.
    /// </summary>
    public IUpdateable<T> EnableDiffLogEvent(object businessData = null) => this;
    public IUpdateable<T> CallEntityMethod(Expression<Action<T>> method) { calls.Add(method.Compile()); return this; }
    public IUpdateable<T> PageSize(int pageSize) => this;

    public int ExecuteCommand()
    {
        var e = E;
        if (items != null && sets.Count == 0)
        {
            foreach (var i in items) foreach (var c in calls) c(i);
            Func<object, bool> filter = wheres.Count == 0 ? null : o => wheres.All(w => w(o));
            return Write.Update(p, e, items.Cast<object>(), table, only, ignore, whereCols, ignoreNull, filter);
        }
        // expression update: the matching rows get the computed values
        var name = p.Table(e, table);
        var (where, wpars) = Write.Conditions(e, whereSql, whereExprs);
        var rows = p.LoadRows(e, name, where, wpars).Where(r => wheres.All(w => w(r.Item)));
        if (items != null)
        {
            var keys = whereCols.Count > 0 ? whereCols.Select(Col).ToList() : e.Keys;
            var wanted = items.Select(i => string.Join("|", keys.Select(k => k.GetValue(i)))).ToHashSet();
            rows = rows.Where(r => wanted.Contains(string.Join("|", keys.Select(k => k.GetValue(r.Item)))));
        }
        int n = 0;
        foreach (var (rowId, item) in rows.ToList())
        {
            var pars = sets.Select((s, i) => new SugarParameter("@s" + i, DbValue.ToDb(DbValue.To(s.Value(item), s.Col.PropertyInfo.PropertyType), s.Col.IsJson))).ToList();
            pars.Add(new SugarParameter("@rid", rowId));
            n += p.Exec($"UPDATE {SqlSugarProvider.Q(name)} SET {string.Join(",", sets.Select((s, i) => $"{SqlSugarProvider.Q(s.Col.DbColumnName)} = @s{i}"))} WHERE rowid = @rid", pars);
        }
        return n;
    }
    public Task<int> ExecuteCommandAsync() => Task.FromResult(ExecuteCommand());
    public Task<int> ExecuteCommandAsync(CancellationToken token) => Task.FromResult(ExecuteCommand());
    public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;
    public Task<bool> ExecuteCommandHasChangeAsync() => Task.FromResult(ExecuteCommandHasChange());
}

public interface IDeleteable<T> where T : class, new()
{
    IDeleteable<T> AS(string tableName);
    IDeleteable<T> SplitTable();
    IDeleteable<T> Where(Expression<Func<T, bool>> expression);
    IDeleteable<T> Where(string whereString, object parameters = null);
    IDeleteable<T> Where(T deleteObj);
    IDeleteable<T> Where(List<T> deleteObjs);
    IDeleteable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    IDeleteable<T> In<PkType>(PkType primaryKeyValue);
    IDeleteable<T> In<PkType>(PkType[] primaryKeyValues);
    IDeleteable<T> In<PkType>(List<PkType> primaryKeyValues);
    IDeleteable<T> In<PkType>(Expression<Func<T, object>> inField, List<PkType> primaryKeyValues);
    IDeleteable<T> EnableDiffLogEvent(object businessData = null);
    int ExecuteCommand();
    Task<int> ExecuteCommandAsync();
    Task<int> ExecuteCommandAsync(CancellationToken token);
    bool ExecuteCommandHasChange();
    Task<bool> ExecuteCommandHasChangeAsync();
}

public class Deleteable<T> : IDeleteable<T> where T : class, new()
{
    readonly SqlSugarProvider p; List<T> items; string table;
    readonly List<Func<object, bool>> wheres = new();
    readonly List<LambdaExpression> whereExprs = new();
    readonly List<(string Sql, List<SugarParameter> Pars)> whereSql = new();
    internal Deleteable(SqlSugarProvider p, List<T> items) { this.p = p; this.items = items; }
    public IDeleteable<T> AS(string tableName) { table = tableName; return this; }
    /// <summary>
    /// SplitTable only returns this, so deletes run against the single table named by AS or the
    /// entity rather than SqlSugar's split sub-tables.
    /// </summary>
    public IDeleteable<T> SplitTable() => this;
    public IDeleteable<T> Where(Expression<Func<T, bool>> expression) { wheres.Add(Compiler.Predicate(expression)); whereExprs.Add(expression); return this; }
    public IDeleteable<T> Where(string whereString, object parameters = null) { whereSql.Add((whereString, SqlSugarProvider.Params(parameters))); return this; }
    public IDeleteable<T> Where(T deleteObj) { (items ??= new()).Add(deleteObj); return this; }
    public IDeleteable<T> Where(List<T> deleteObjs) { (items ??= new()).AddRange(deleteObjs); return this; }
    public IDeleteable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
    public IDeleteable<T> In<PkType>(PkType primaryKeyValue) =>
        primaryKeyValue is System.Collections.IEnumerable e && primaryKeyValue is not string ? In(e.Cast<object>().ToList()) : In(new List<PkType> { primaryKeyValue });
    public IDeleteable<T> In<PkType>(PkType[] primaryKeyValues) => In(primaryKeyValues.ToList());
    public IDeleteable<T> In<PkType>(List<PkType> primaryKeyValues)
    {
        var key = EntityMaintenance.Get(typeof(T)).Keys.FirstOrDefault() ?? throw new SqlSugarException($"{typeof(T).Name} has no primary key");
        var set = primaryKeyValues.Select(v => DbValue.To(v, key.PropertyInfo.PropertyType)).ToHashSet();
        wheres.Add(o => set.Contains(key.GetValue(o)));
        return this;
    }
    public IDeleteable<T> In<PkType>(Expression<Func<T, object>> inField, List<PkType> primaryKeyValues)
    {
        var f = Compiler.Compile(inField); var list = primaryKeyValues.Cast<object>().ToList();
        wheres.Add(o => { var v = f(new[] { o }, null); return list.Any(x => Sorting.Compare(v, x) == 0); });
        return this;
    }
    /// <summary>
    /// EnableDiffLogEvent is ignored in this stub, so no diff log is raised for the delete, unlike
    /// SqlSugar.
    /// </summary>
    public IDeleteable<T> EnableDiffLogEvent(object businessData = null) => this;
    public int ExecuteCommand()
    {
        var e = EntityMaintenance.Get(typeof(T));
        if (items != null && wheres.Count == 0 && whereSql.Count == 0) return Write.Delete(p, e, items, table);
        var name = p.Table(e, table);
        var where = string.Join(" AND ", whereSql.Select(w => "(" + w.Sql + ")"));
        if (wheres.Count == 0 && items == null)
        {
            if (where == "") throw new SqlSugarException("Delete without a condition");
            return p.Exec($"DELETE FROM {SqlSugarProvider.Q(name)} WHERE {where}", whereSql.SelectMany(w => w.Pars).ToList());
        }
        var (pw, wpars) = Write.Conditions(e, whereSql, whereExprs);
        var rows = p.LoadRows(e, name, pw, wpars).Where(r => wheres.All(w => w(r.Item))).ToList();
        if (items != null)
        {
            var keys = items.Select(i => string.Join("|", e.Keys.Select(k => k.GetValue(i)))).ToHashSet();
            rows = rows.Where(r => keys.Contains(string.Join("|", e.Keys.Select(k => k.GetValue(r.Item))))).ToList();
        }
        return Write.ByRowIds(p, name, rows.Select(r => r.RowId), w => $"DELETE FROM {SqlSugarProvider.Q(name)} WHERE {w}");
    }
    public Task<int> ExecuteCommandAsync() => Task.FromResult(ExecuteCommand());
    public Task<int> ExecuteCommandAsync(CancellationToken token) => Task.FromResult(ExecuteCommand());
    public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;
    public Task<bool> ExecuteCommandHasChangeAsync() => Task.FromResult(ExecuteCommandHasChange());
}

/// <summary>An item of an upsert with the rows of the table that match it.</summary>
public class StorageableInfo<T>
{
    public T Item { get; set; }
    internal List<T> Database { get; set; }
    public bool Any() => Database.Count > 0;
    public bool NotAny() => Database.Count == 0;
}

public interface IStorageable<T> where T : class, new()
{
    IStorageable<T> WhereColumns(Expression<Func<T, object>> columns);
    IStorageable<T> WhereColumns(string[] columns);
    IStorageable<T> AS(string tableName);
    IStorageable<T> SplitInsert(Func<StorageableInfo<T>, bool> conditions, string message = null);
    IStorageable<T> SplitUpdate(Func<StorageableInfo<T>, bool> conditions, string message = null);
    IStorageable<T> SplitDelete(Func<StorageableInfo<T>, bool> conditions, string message = null);
    IStorageable<T> SplitIgnore(Func<StorageableInfo<T>, bool> conditions, string message = null);
    IStorageable<T> SplitError(Func<StorageableInfo<T>, bool> conditions, string message = null);
    IStorageable<T> DefaultAddElseUpdate();
    StorageableResult<T> ToStorage();
    Task<StorageableResult<T>> ToStorageAsync();
    int ExecuteCommand();
    Task<int> ExecuteCommandAsync();
}

public class StorageableResult<T> where T : class, new()
{
    public List<StorageableMessage<T>> TotalList { get; set; } = new();
    public List<StorageableMessage<T>> InsertList { get; set; } = new();
    public List<StorageableMessage<T>> UpdateList { get; set; } = new();
    public List<StorageableMessage<T>> DeleteList { get; set; } = new();
    public List<StorageableMessage<T>> IgnoreList { get; set; } = new();
    public List<StorageableMessage<T>> ErrorList { get; set; } = new();
    public IInsertable<T> AsInsertable { get; set; }
    public IUpdateable<T> AsUpdateable { get; set; }
    public IDeleteable<T> AsDeleteable { get; set; }
}

public class StorageableMessage<T>
{
    public T Item { get; set; }
    public string StorageMessage { get; set; }
}

public class Storageable<T> : IStorageable<T> where T : class, new()
{
    readonly SqlSugarProvider p; readonly List<T> items; string table; List<string> whereCols;
    readonly List<(int Kind, Func<StorageableInfo<T>, bool> If, string Message)> splits = new();
    internal Storageable(SqlSugarProvider p, List<T> items) { this.p = p; this.items = items; }
    public IStorageable<T> WhereColumns(Expression<Func<T, object>> columns) { whereCols = Write.Names(columns); return this; }
    public IStorageable<T> WhereColumns(string[] columns) { whereCols = columns.ToList(); return this; }
    public IStorageable<T> AS(string tableName) { table = tableName; return this; }
    public IStorageable<T> SplitInsert(Func<StorageableInfo<T>, bool> conditions, string message = null) { splits.Add((0, conditions, message)); return this; }
    public IStorageable<T> SplitUpdate(Func<StorageableInfo<T>, bool> conditions, string message = null) { splits.Add((1, conditions, message)); return this; }
    public IStorageable<T> SplitDelete(Func<StorageableInfo<T>, bool> conditions, string message = null) { splits.Add((2, conditions, message)); return this; }
    public IStorageable<T> SplitIgnore(Func<StorageableInfo<T>, bool> conditions, string message = null) { splits.Add((3, conditions, message)); return this; }
    public IStorageable<T> SplitError(Func<StorageableInfo<T>, bool> conditions, string message = null) { splits.Add((4, conditions, message)); return this; }
    public IStorageable<T> DefaultAddElseUpdate() { splits.Clear(); return this; }
    public StorageableResult<T> ToStorage()
    {
        var e = EntityMaintenance.Get(typeof(T));
        var keys = whereCols?.Count > 0 ? whereCols.Select(w => e.Column(w) ?? throw new SqlSugarException($"{e.EntityName}: no column {w}")).ToList() : e.Keys;
        string Key(object o) => string.Join("\u0001", keys.Select(k => Convert.ToString(DbValue.ToDb(k.GetValue(o)), System.Globalization.CultureInfo.InvariantCulture)));
        var db = p.LoadRows(e, table).Select(r => (T)r.Item).ToLookup(Key);
        var r = new StorageableResult<T>();
        var lists = new[] { r.InsertList, r.UpdateList, r.DeleteList, r.IgnoreList, r.ErrorList };
        foreach (var item in items)
        {
            var info = new StorageableInfo<T> { Item = item, Database = db[Key(item)].ToList() };
            var msg = new StorageableMessage<T> { Item = item };
            r.TotalList.Add(msg);
            if (splits.Count == 0) { (info.Any() ? r.UpdateList : r.InsertList).Add(msg); continue; }
            foreach (var s in splits)
                if (s.If(info)) { msg.StorageMessage = s.Message; lists[s.Kind].Add(msg); break; }
        }
        r.AsInsertable = new Insertable<T>(p, r.InsertList.Select(m => m.Item).ToList()).AS(table);
        var upd = new Updateable<T>(p, r.UpdateList.Select(m => m.Item).ToList()).AS(table);
        r.AsUpdateable = whereCols?.Count > 0 ? upd.WhereColumns(whereCols.ToArray()) : upd;
        r.AsDeleteable = new Deleteable<T>(p, r.DeleteList.Select(m => m.Item).ToList()).AS(table);
        return r;
    }
    public Task<StorageableResult<T>> ToStorageAsync() => Task.FromResult(ToStorage());
    public int ExecuteCommand() { var r = ToStorage(); return r.AsInsertable.ExecuteCommand() + r.AsUpdateable.ExecuteCommand(); }
    public Task<int> ExecuteCommandAsync() => Task.FromResult(ExecuteCommand());
}

public interface IFastest<T> where T : class, new()
{
    IFastest<T> AS(string tableName);
    IFastest<T> AS<TTable>();
    IFastest<T> PageSize(int size);
    IFastest<T> SplitTable();
    IFastest<T> OffIdentity();
    int BulkCopy(List<T> datas);
    Task<int> BulkCopyAsync(List<T> datas);
    int BulkUpdate(List<T> datas);
    Task<int> BulkUpdateAsync(List<T> datas);
    int BulkUpdate(List<T> datas, string[] whereColumns, string[] updateColumns);
    Task<int> BulkUpdateAsync(List<T> datas, string[] whereColumns, string[] updateColumns);
    int BulkMerge(List<T> datas);
    Task<int> BulkMergeAsync(List<T> datas);
}

/// <summary>Bulk writes, done as ordinary writes inside one transaction.</summary>
public class Fastest<T> : IFastest<T> where T : class, new()
{
    readonly SqlSugarProvider p; string table;
    internal Fastest(SqlSugarProvider p) { this.p = p; }
    public IFastest<T> AS(string tableName) { table = tableName; return this; }
    public IFastest<T> AS<TTable>() { table = EntityMaintenance.Get(typeof(TTable)).DbTableName; return this; }
    /// <summary>
    /// PageSize, SplitTable and OffIdentity only return this. Bulk writes use the one table, with
    /// no paging into separate copies, and identity columns are always skipped on BulkCopy. In
    /// SqlSugar, OffIdentity keeps the entities' identity values.
    /// </summary>
    public IFastest<T> PageSize(int size) => this;
    public IFastest<T> SplitTable() => this;
    public IFastest<T> OffIdentity() => this;
    int InTran(Func<int> f)
    {
        p.BeginTranCore();
        try { var n = f(); p.CommitTranCore(); return n; }
        catch { p.RollbackTranCore(); throw; }
    }
    public int BulkCopy(List<T> datas) => InTran(() => Write.Insert(p, EntityMaintenance.Get(typeof(T)), datas, table, null, null));
    public Task<int> BulkCopyAsync(List<T> datas) => Task.FromResult(BulkCopy(datas));
    public int BulkUpdate(List<T> datas) => InTran(() => Write.Update(p, EntityMaintenance.Get(typeof(T)), datas, table, null, null, null));
    public Task<int> BulkUpdateAsync(List<T> datas) => Task.FromResult(BulkUpdate(datas));
    public int BulkUpdate(List<T> datas, string[] whereColumns, string[] updateColumns) =>
        InTran(() => Write.Update(p, EntityMaintenance.Get(typeof(T)), datas, table, updateColumns?.ToHashSet(StringComparer.OrdinalIgnoreCase), null, whereColumns?.ToList()));
    public Task<int> BulkUpdateAsync(List<T> datas, string[] whereColumns, string[] updateColumns) => Task.FromResult(BulkUpdate(datas, whereColumns, updateColumns));
    public int BulkMerge(List<T> datas) => InTran(() => new Storageable<T>(p, datas).AS(table).ExecuteCommand());
    public Task<int> BulkMergeAsync(List<T> datas) => Task.FromResult(BulkMerge(datas));
}

/// <summary>Inserts an entity and the navigation children named by Include/ThenInclude, setting their keys; rows whose
/// primary key is already stored are not inserted again, and the children of every root are still gone on to.</summary>
public class InsertNavProvider<T> where T : class, new()
{
    readonly SqlSugarProvider p; readonly List<T> roots; readonly List<List<NavStepPublic>> paths = new();
    internal InsertNavProvider(SqlSugarProvider p, List<T> roots) { this.p = p; this.roots = roots; }
    internal class NavStepPublic { internal System.Reflection.PropertyInfo Prop; }
    public InsertNavProvider<T> Include<TChild>(Expression<Func<T, TChild>> include) { paths.Add(Nav.Path(include).Select(s => new NavStepPublic { Prop = s.Prop }).ToList()); return this; }
    public InsertNavProvider<T> Include<TChild>(Expression<Func<T, List<TChild>>> include) { paths.Add(Nav.Path(include).Select(s => new NavStepPublic { Prop = s.Prop }).ToList()); return this; }
    public InsertNavProvider<T> ThenInclude<TChild, TNext>(Expression<Func<TChild, TNext>> include) { paths[^1].AddRange(Nav.Path(include).Select(s => new NavStepPublic { Prop = s.Prop })); return this; }
    public bool ExecuteCommand()
    {
        Write.Insert(p, EntityMaintenance.Get(typeof(T)), Unstored(EntityMaintenance.Get(typeof(T)), roots), null, null, null);
        var done = new HashSet<string>();
        foreach (var path in paths)
        {
            List<object> parents = roots.Cast<object>().ToList();
            foreach (var step in path)
            {
                var key = step.Prop.DeclaringType + "." + step.Prop.Name;
                var children = new List<object>();
                var pi = parents.Count > 0 ? EntityMaintenance.Get(parents[0].GetType()) : null;
                var nav = pi?.Column(step.Prop.Name)?.Navigat;
                var elem = Nav.ElementType(step.Prop.PropertyType) ?? step.Prop.PropertyType;
                var ci = EntityMaintenance.Get(elem);
                foreach (var parent in parents)
                {
                    var v = step.Prop.GetValue(parent);
                    var kids = v is System.Collections.IEnumerable e ? e.Cast<object>().ToList() : v == null ? new List<object>() : new List<object> { v };
                    if (nav?.GetNavigateType() == NavigateType.OneToMany)
                    {
                        var pk = (nav.GetName2() == null ? pi.Keys.FirstOrDefault() : pi.Column(nav.GetName2()))?.GetValue(parent);
                        foreach (var k in kids) ci.Column(nav.GetName())?.Set(k, pk);
                    }
                    children.AddRange(kids);
                }
                if (done.Add(key) && children.Count > 0)
                {
                    Write.Insert(p, ci, Unstored(ci, children), null, null, null);
                    if (nav?.GetNavigateType() is NavigateType.OneToOne or NavigateType.ManyToOne)
                        foreach (var parent in parents)
                            if (step.Prop.GetValue(parent) is { } child)
                            {
                                pi.Column(nav.GetName())?.Set(parent, (nav.GetName2() == null ? ci.Keys.FirstOrDefault() : ci.Column(nav.GetName2()))?.GetValue(child));
                                Write.Update(p, pi, new[] { parent }, null, new HashSet<string> { nav.GetName() }, null, null);
                            }
                }
                parents = children;
            }
        }
        return true;
    }
    public Task<bool> ExecuteCommandAsync() => Task.FromResult(ExecuteCommand());
    List<object> Unstored(EntityInfo e, IEnumerable<object> items) => e.Keys.Count == 0 ? items.ToList() : items.Where(i => p.LoadRows(e, null,
        string.Join(" AND ", e.Keys.Select((k, n) => $"{SqlSugarProvider.Q(k.DbColumnName)} = @k{n}")),
        e.Keys.Select((k, n) => new SugarParameter("@k" + n, DbValue.ToDb(k.GetValue(i), k.IsJson))).ToList()).Count == 0).ToList();
}

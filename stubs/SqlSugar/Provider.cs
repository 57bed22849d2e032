// Stand-in for SqlSugar: one SQLite connection config of a client: commands (SQL Server's isnull(a, b) included), transactions, table creation from entity metadata,
// loading rows into entities; plus the Ado, CodeFirst, DbMaintenance and Utilities parts that callers reach.
using System.Collections.Concurrent;
using System.Data;
using System.Dynamic;
using Microsoft.Data.Sqlite;

namespace SqlSugar;

public partial class SqlSugarProvider : SugarContext
{
    internal readonly SqlSugarClient Owner;
    internal readonly DbShared Shared;
    SqliteConnection conn; SqliteTransaction tran; int depth;
    readonly object gate = new();
    static readonly ConcurrentDictionary<string, bool> readyTables = new();
    static readonly ConcurrentDictionary<string, SqliteConnection> keepAlive = new();

    internal SqlSugarProvider(SqlSugarClient owner, DbShared shared) { Owner = owner; Shared = shared; }
    internal override SqlSugarProvider P => this;
    public override ITenant AsTenant() => Owner.AsTenant();
    internal string ConnStr => Shared.Config.ConnectionString;
    internal bool InTran => depth > 0;

    SqliteConnection Open()
    {
        var c = new SqliteConnection(ConnStr);
        c.Open();
        if (ConnStr.Contains("memory", StringComparison.OrdinalIgnoreCase))
            keepAlive.GetOrAdd(ConnStr, s => { var k = new SqliteConnection(s); k.Open(); return k; });
        else if (readyTables.TryAdd(ConnStr + "|wal", true))
            using (var cmd = c.CreateCommand()) { cmd.CommandText = "PRAGMA journal_mode=WAL;"; cmd.ExecuteNonQuery(); }
        return c;
    }

    internal T Use<T>(Func<SqliteConnection, SqliteTransaction, T> f)
    {
        lock (gate)
        {
            if (conn != null) return f(conn, tran);
            using var c = Open();
            return f(c, null);
        }
    }

    internal void BeginTranCore()
    {
        lock (gate)
        {
            if (depth++ > 0) return;
            conn = Open();
            tran = conn.BeginTransaction();
        }
    }
    internal void CommitTranCore()
    {
        lock (gate)
        {
            if (depth == 0 || --depth > 0) return;
            try { tran.Commit(); } finally { Close(); Flush(); }
        }
    }
    internal void RollbackTranCore()
    {
        lock (gate)
        {
            if (depth == 0) return;
            depth = 0;
            try { tran.Rollback(); } finally { Close(); Flush(); }
        }
    }
    void Close() { tran?.Dispose(); conn?.Dispose(); tran = null; conn = null; }

    static readonly System.Text.RegularExpressions.Regex IsNullCall = new(@"\bisnull\s*\(", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

    SqliteCommand Command(SqliteConnection c, SqliteTransaction t, string sql, IEnumerable<SugarParameter> pars)
    {
        var ps = pars?.ToArray() ?? Array.Empty<SugarParameter>();
        if (Shared.Aop.OnExecutingChangeSql != null) { var kv = Shared.Aop.OnExecutingChangeSql(sql, ps); sql = kv.Key; ps = kv.Value ?? ps; }
        Shared.Aop.OnLogExecuting?.Invoke(sql, ps);
        var cmd = c.CreateCommand();
        cmd.Transaction = t;
        // SQL Server's two-argument isnull(a, b) is SQLite's ifnull(a, b) (SQLite reads ISNULL as the postfix "is null")
        cmd.CommandText = IsNullCall.Replace(sql, "ifnull(");
        foreach (var p in ps)
        {
            var name = p.ParameterName.StartsWith('@') || p.ParameterName.StartsWith(':') || p.ParameterName.StartsWith('$') ? p.ParameterName : "@" + p.ParameterName;
            if (!cmd.Parameters.Contains(name)) cmd.Parameters.AddWithValue(name, DbValue.ToDb(p.Value));
        }
        return cmd;
    }

    T Run<T>(string sql, IEnumerable<SugarParameter> pars, Func<SqliteCommand, T> f)
    {
        var list = pars?.ToList();
        try
        {
            var r = Use((c, t) => { using var cmd = Command(c, t, sql, list); return f(cmd); });
            Shared.Aop.OnLogExecuted?.Invoke(sql, list?.ToArray() ?? Array.Empty<SugarParameter>());
            return r;
        }
        catch (SqliteException ex)
        {
            var e = new SqlSugarException(ex.Message + " SQL: " + sql, ex) { Sql = sql, Parametres = list };
            Shared.Aop.OnError?.Invoke(e);
            throw e;
        }
    }

    internal int Exec(string sql, IEnumerable<SugarParameter> pars = null)
    {
        // SQLite has one writer: a copy's write during its origin's transaction would wait for that transaction, so it
        // is kept and run when the transaction ends (committed or not), as a separate connection's write would be.
        var host = Host;
        if (host != null)
            lock (host.gate) if (host.InTran) { host.pending.Add((this, sql, pars?.ToList())); return 1; }
        return Run(sql, pars, cmd => cmd.ExecuteNonQuery());
    }
    readonly List<(SqlSugarProvider By, string Sql, List<SugarParameter> Pars)> pending = new();
    SqlSugarProvider Host => !InTran && Owner.CopyOf?.Provider(Shared.Config.ConfigId) is { InTran: true } h && h.ConnStr == ConnStr ? h : null;

    /// <summary>Several writes in one transaction (one commit instead of one a row) unless one is open already.</summary>
    internal int Batch(Func<int> f)
    {
        if (InTran || Host != null) return f();
        BeginTranCore();
        try { var n = f(); CommitTranCore(); return n; }
        catch { RollbackTranCore(); throw; }
    }
    void Flush()
    {
        var list = pending.ToList(); pending.Clear();
        foreach (var (by, sql, pars) in list) by.Run(sql, pars, cmd => cmd.ExecuteNonQuery());
    }
    internal object Scalar(string sql, IEnumerable<SugarParameter> pars = null) => Run(sql, pars, cmd => cmd.ExecuteScalar());

    /// <summary>Runs a query; returns the column names and the rows.</summary>
    internal (string[] Names, List<object[]> Rows) Read(string sql, IEnumerable<SugarParameter> pars = null) => Run(sql, pars, cmd =>
    {
        using var r = cmd.ExecuteReader();
        var names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            for (int i = 0; i < row.Length; i++) if (row[i] is DBNull) row[i] = null;
            rows.Add(row);
        }
        return (names, rows);
    });

    /// <summary>Anonymous objects, dictionaries and SugarParameter lists as parameters.</summary>
    internal static List<SugarParameter> Params(object parameters)
    {
        switch (parameters)
        {
            case null: return new();
            case SugarParameter p: return new() { p };
            case IEnumerable<SugarParameter> ps: return ps.ToList();
            case IDictionary<string, object> d: return d.Select(kv => new SugarParameter(kv.Key, kv.Value)).ToList();
        }
        return parameters.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
            .Select(p => new SugarParameter(p.Name, p.GetValue(parameters))).ToList();
    }

    internal static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    /// <summary>Creates the table of an entity, or adds the columns it lacks.</summary>
    internal string Table(EntityInfo e, string name = null)
    {
        name ??= e.DbTableName;
        if (readyTables.ContainsKey(ConnStr + "|" + name)) return name;
        var have = Read($"PRAGMA table_info({Q(name)})").Rows.Select(r => (string)r[1]).ToHashSet(StringComparer.OrdinalIgnoreCase);
        if (have.Count == 0)
        {
            var keys = e.Keys;
            var cols = e.DbColumns.Select(c => Q(c.DbColumnName) + " " + DbValue.SqlType(c)
                + (c.IsIdentity && keys.Count == 1 && c.IsPrimarykey ? " PRIMARY KEY AUTOINCREMENT" : "")).ToList();
            if (keys.Count > 0 && !(keys.Count == 1 && keys[0].IsIdentity)) cols.Add("PRIMARY KEY (" + string.Join(",", keys.Select(k => Q(k.DbColumnName))) + ")");
            Exec($"CREATE TABLE IF NOT EXISTS {Q(name)} ({string.Join(", ", cols)})");
            foreach (var ix in e.Indexs)
                Exec($"CREATE {(ix.IsUnique ? "UNIQUE " : "")}INDEX IF NOT EXISTS {Q(ix.IndexName.Replace("{table}", name))} ON {Q(name)} ("
                    + string.Join(",", ix.IndexFields.Select(f => Q(e.Column(f.Key)?.DbColumnName ?? f.Key) + (f.Value == OrderByType.Desc ? " DESC" : ""))) + ")");
        }
        else
            foreach (var c in e.DbColumns.Where(c => !have.Contains(c.DbColumnName)))
                Exec($"ALTER TABLE {Q(name)} ADD COLUMN {Q(c.DbColumnName)} {DbValue.SqlType(c)}");
        if (!InTran || have.Count > 0) readyTables[ConnStr + "|" + name] = true;
        return name;
    }
    internal static void Forget(string connStr, string table) => readyTables.TryRemove(connStr + "|" + table, out _);

    /// <summary>Runs f; when the table was dropped or the file replaced since it was made, makes it again and retries once.</summary>
    internal T Retry<T>(EntityInfo e, string table, Func<T> f)
    {
        try { return f(); }
        catch (SqlSugarException ex) when (ex.InnerException is SqliteException && ex.Message.Contains("no such table"))
        {
            Forget(ConnStr, table ?? e.DbTableName);
            Table(e, table);
            return f();
        }
    }

    /// <summary>All rows of an entity's table (optionally filtered by raw SQL), with their rowids.</summary>
    internal List<(long RowId, object Item)> LoadRows(EntityInfo e, string table = null, string where = null, List<SugarParameter> pars = null, string alias = null) =>
        Retry(e, table, () => LoadRowsCore(e, table, where, pars, alias));
    List<(long RowId, object Item)> LoadRowsCore(EntityInfo e, string table, string where, List<SugarParameter> pars, string alias)
    {
        table = Table(e, table);
        var a = string.IsNullOrEmpty(alias) ? Q(table) : alias;
        var (names, rows) = Read($"SELECT {a}.rowid AS \"__rowid\", {a}.* FROM {Q(table)}" + (string.IsNullOrEmpty(alias) ? "" : " " + alias)
            + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where), pars);
        var cols = names.Select(n => e.ByDbName.TryGetValue(n, out var c) ? c : null).ToArray();
        var list = new List<(long, object)>(rows.Count);
        foreach (var r in rows)
        {
            var o = e.Create();
            for (int i = 1; i < cols.Length; i++) if (cols[i] != null && r[i] != null) cols[i].Set(o, r[i]);
            list.Add((Convert.ToInt64(r[0]), o));
        }
        return list;
    }

    /// <summary>Rows of a raw query mapped onto T: entities and DTOs by column name, simple types from the first column, object as ExpandoObject.</summary>
    internal List<T> Map<T>(string[] names, List<object[]> rows) => Map(typeof(T), names, rows).Cast<T>().ToList();
    internal static List<object> Map(Type t, string[] names, List<object[]> rows)
    {
        if (t == typeof(object) || t == typeof(ExpandoObject) || t == typeof(Dictionary<string, object>) || typeof(IDictionary<string, object>) == t)
            return rows.Select(r =>
            {
                IDictionary<string, object> d = t == typeof(Dictionary<string, object>) ? new Dictionary<string, object>() : new ExpandoObject();
                // the program's numbers are decimal: a REAL comes back as decimal, as a decimal column does elsewhere
                for (int i = 0; i < names.Length; i++) d[names[i]] = r[i] is double dbl ? (decimal)dbl : r[i];
                return (object)d;
            }).ToList();
        if (DbValue.IsSimple(t)) return rows.Select(r => DbValue.To(r.Length > 0 ? r[0] : null, t)).ToList();
        var e = EntityMaintenance.Get(t);
        var cols = names.Select(n => e.Column(n)).ToArray();
        return rows.Select(r =>
        {
            var o = e.Create();
            for (int i = 0; i < cols.Length; i++) if (cols[i] != null && r[i] != null) cols[i].Set(o, r[i]);
            return o;
        }).ToList();
    }

    internal static DataTable ToTable(string[] names, List<object[]> rows)
    {
        var dt = new DataTable();
        for (int i = 0; i < names.Length; i++)
        {
            var type = rows.Select(r => r[i]?.GetType()).FirstOrDefault(x => x != null) ?? typeof(string);
            var n = names[i]; int k = 1;
            while (dt.Columns.Contains(n)) n = names[i] + k++;
            dt.Columns.Add(n, type);
        }
        foreach (var r in rows)
            dt.Rows.Add(r.Select((v, i) => v == null ? DBNull.Value : dt.Columns[i].DataType.IsInstanceOfType(v) ? v : DbValue.To(v, dt.Columns[i].DataType)).ToArray());
        return dt;
    }
}

/// <summary>Raw SQL and transactions of one connection.</summary>
public interface IAdo
{
    bool IsNoTran();
    void BeginTran();
    void BeginTran(IsolationLevel iso);
    void CommitTran();
    void RollbackTran();
    Task BeginTranAsync();
    Task CommitTranAsync();
    Task RollbackTranAsync();
    DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null);
    DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null);
    Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null);
    Task<DbResult<T>> UseTranAsync<T>(Func<Task<T>> action, Action<Exception> errorCallBack = null);
    List<T> SqlQuery<T>(string sql, object parameters = null);
    List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters);
    List<T> SqlQuery<T>(string sql, List<SugarParameter> parameters);
    Task<List<T>> SqlQueryAsync<T>(string sql, object parameters = null);
    Task<List<T>> SqlQueryAsync<T>(string sql, params SugarParameter[] parameters);
    Task<List<T>> SqlQueryAsync<T>(string sql, List<SugarParameter> parameters);
    T SqlQuerySingle<T>(string sql, object parameters = null);
    Task<T> SqlQuerySingleAsync<T>(string sql, object parameters = null);
    DataTable GetDataTable(string sql, object parameters);
    DataTable GetDataTable(string sql, params SugarParameter[] parameters);
    DataTable GetDataTable(string sql, List<SugarParameter> parameters);
    Task<DataTable> GetDataTableAsync(string sql, object parameters);
    Task<DataTable> GetDataTableAsync(string sql, params SugarParameter[] parameters);
    Task<DataTable> GetDataTableAsync(string sql, List<SugarParameter> parameters);
    DataSet GetDataSetAll(string sql, object parameters);
    int ExecuteCommand(string sql, object parameters);
    int ExecuteCommand(string sql, params SugarParameter[] parameters);
    int ExecuteCommand(string sql, List<SugarParameter> parameters);
    Task<int> ExecuteCommandAsync(string sql, object parameters);
    Task<int> ExecuteCommandAsync(string sql, params SugarParameter[] parameters);
    Task<int> ExecuteCommandAsync(string sql, List<SugarParameter> parameters);
    object GetScalar(string sql, object parameters);
    object GetScalar(string sql, params SugarParameter[] parameters);
    Task<object> GetScalarAsync(string sql, object parameters);
    Task<object> GetScalarAsync(string sql, params SugarParameter[] parameters);
    int GetInt(string sql, object parameters);
    int GetInt(string sql, params SugarParameter[] parameters);
    Task<int> GetIntAsync(string sql, object parameters);
    string GetString(string sql, object parameters);
    string GetString(string sql, params SugarParameter[] parameters);
    int CommandTimeOut { get; set; }
    IDbConnection Connection { get; }
    IDbTransaction Transaction { get; }
    bool IsValidConnection();
    void Open();
    void Close();
}

public class AdoProvider : IAdo
{
    readonly SqlSugarProvider p;
    internal AdoProvider(SqlSugarProvider p) { this.p = p; }
    public bool IsNoTran() => !p.InTran;
    public void BeginTran() => p.BeginTranCore();
    /// <summary>
    /// The isolation level is ignored in this stub, so the transaction uses SQLite's default;
    /// SqlSugar passes the level to the transaction it begins.
    /// </summary>
    public void BeginTran(IsolationLevel iso) => p.BeginTranCore();
    public void CommitTran() => p.CommitTranCore();
    public void RollbackTran() => p.RollbackTranCore();
    public Task BeginTranAsync() { BeginTran(); return Task.CompletedTask; }
    public Task CommitTranAsync() { CommitTran(); return Task.CompletedTask; }
    public Task RollbackTranAsync() { RollbackTran(); return Task.CompletedTask; }
    sealed class One(AdoProvider a) : ITenantLite
    {
        public void BeginTran() => a.BeginTran(); public void CommitTran() => a.CommitTran(); public void RollbackTran() => a.RollbackTran();
    }
    public DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null) => TranLite.Use(new One(this), () => { action(); return true; }, errorCallBack);
    public DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null) => TranLite.Use(new One(this), action, errorCallBack);
    public async Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null) =>
        await TranLite.UseAsync(new One(this), async () => { await action(); return true; }, errorCallBack);
    public Task<DbResult<T>> UseTranAsync<T>(Func<Task<T>> action, Action<Exception> errorCallBack = null) => TranLite.UseAsync(new One(this), action, errorCallBack);
    public List<T> SqlQuery<T>(string sql, object parameters = null) { var (n, r) = p.Read(sql, SqlSugarProvider.Params(parameters)); return p.Map<T>(n, r); }
    public List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters) => SqlQuery<T>(sql, (object)parameters);
    public List<T> SqlQuery<T>(string sql, List<SugarParameter> parameters) => SqlQuery<T>(sql, (object)parameters);
    /// <summary>
    /// The query runs synchronously and a finished task is returned in this stub, while SqlSugar's
    /// async queries await the database; the other Async members here work the same way.
    /// </summary>
    public Task<List<T>> SqlQueryAsync<T>(string sql, object parameters = null) => Task.FromResult(SqlQuery<T>(sql, parameters));
    public Task<List<T>> SqlQueryAsync<T>(string sql, params SugarParameter[] parameters) => Task.FromResult(SqlQuery<T>(sql, (object)parameters));
    public Task<List<T>> SqlQueryAsync<T>(string sql, List<SugarParameter> parameters) => Task.FromResult(SqlQuery<T>(sql, (object)parameters));
    public T SqlQuerySingle<T>(string sql, object parameters = null) => SqlQuery<T>(sql, parameters).FirstOrDefault();
    public Task<T> SqlQuerySingleAsync<T>(string sql, object parameters = null) => Task.FromResult(SqlQuerySingle<T>(sql, parameters));
    public DataTable GetDataTable(string sql, object parameters) { var (n, r) = p.Read(sql, SqlSugarProvider.Params(parameters)); return SqlSugarProvider.ToTable(n, r); }
    public DataTable GetDataTable(string sql, params SugarParameter[] parameters) => GetDataTable(sql, (object)parameters);
    public DataTable GetDataTable(string sql, List<SugarParameter> parameters) => GetDataTable(sql, (object)parameters);
    public Task<DataTable> GetDataTableAsync(string sql, object parameters) => Task.FromResult(GetDataTable(sql, parameters));
    public Task<DataTable> GetDataTableAsync(string sql, params SugarParameter[] parameters) => Task.FromResult(GetDataTable(sql, (object)parameters));
    public Task<DataTable> GetDataTableAsync(string sql, List<SugarParameter> parameters) => Task.FromResult(GetDataTable(sql, (object)parameters));
    /// <summary>
    /// Only the first result set of the SQL lands in the DataSet here, because Read never moves
    /// past it; SqlSugar's GetDataSetAll adds one table per result set.
    /// </summary>
    public DataSet GetDataSetAll(string sql, object parameters) { var ds = new DataSet(); ds.Tables.Add(GetDataTable(sql, parameters)); return ds; }
    public int ExecuteCommand(string sql, object parameters) => p.Exec(sql, SqlSugarProvider.Params(parameters));
    public int ExecuteCommand(string sql, params SugarParameter[] parameters) => ExecuteCommand(sql, (object)parameters);
    public int ExecuteCommand(string sql, List<SugarParameter> parameters) => ExecuteCommand(sql, (object)parameters);
    public Task<int> ExecuteCommandAsync(string sql, object parameters) => Task.FromResult(ExecuteCommand(sql, parameters));
    public Task<int> ExecuteCommandAsync(string sql, params SugarParameter[] parameters) => Task.FromResult(ExecuteCommand(sql, (object)parameters));
    public Task<int> ExecuteCommandAsync(string sql, List<SugarParameter> parameters) => Task.FromResult(ExecuteCommand(sql, (object)parameters));
    public object GetScalar(string sql, object parameters) => p.Scalar(sql, SqlSugarProvider.Params(parameters));
    public object GetScalar(string sql, params SugarParameter[] parameters) => GetScalar(sql, (object)parameters);
    public Task<object> GetScalarAsync(string sql, object parameters) => Task.FromResult(GetScalar(sql, parameters));
    public Task<object> GetScalarAsync(string sql, params SugarParameter[] parameters) => Task.FromResult(GetScalar(sql, (object)parameters));
    public int GetInt(string sql, object parameters) => (int)DbValue.To(GetScalar(sql, parameters), typeof(int));
    public int GetInt(string sql, params SugarParameter[] parameters) => GetInt(sql, (object)parameters);
    public Task<int> GetIntAsync(string sql, object parameters) => Task.FromResult(GetInt(sql, parameters));
    public string GetString(string sql, object parameters) => GetScalar(sql, parameters)?.ToString();
    public string GetString(string sql, params SugarParameter[] parameters) => GetString(sql, (object)parameters);
    /// <summary>
    /// The timeout is stored but never given to any command in this stub; SqlSugar sets it on each
    /// command it runs.
    /// </summary>
    public int CommandTimeOut { get; set; } = 30;
    /// <summary>
    /// Each read gives a new, unopened connection and not the one a running transaction uses;
    /// SqlSugar returns its own connection.
    /// </summary>
    public IDbConnection Connection => new SqliteConnection(p.ConnStr);
    /// <summary>
    /// The value is null even inside a transaction in this stub; SqlSugar gives the open
    /// transaction.
    /// </summary>
    public IDbTransaction Transaction => null;
    public bool IsValidConnection() { try { p.Scalar("SELECT 1"); return true; } catch { return false; } }
    /// <summary>
    /// Open and Close do nothing here, since each command opens its own connection; in SqlSugar
    /// they open and close the shared connection.
    /// </summary>
    public void Open() { }
    public void Close() { }
}

internal interface ITenantLite { void BeginTran(); void CommitTran(); void RollbackTran(); }
internal static class TranLite
{
    internal static DbResult<T> Use<T>(ITenantLite t, Func<T> action, Action<Exception> errorCallBack)
    {
        var r = new DbResult<T>();
        try { t.BeginTran(); r.Data = action(); t.CommitTran(); r.IsSuccess = true; }
        catch (Exception ex) { r.ErrorException = ex; r.ErrorMessage = ex.Message; t.RollbackTran(); errorCallBack?.Invoke(ex); }
        return r;
    }
    internal static async Task<DbResult<T>> UseAsync<T>(ITenantLite t, Func<Task<T>> action, Action<Exception> errorCallBack)
    {
        var r = new DbResult<T>();
        try { t.BeginTran(); r.Data = await action(); t.CommitTran(); r.IsSuccess = true; }
        catch (Exception ex) { r.ErrorException = ex; r.ErrorMessage = ex.Message; t.RollbackTran(); errorCallBack?.Invoke(ex); }
        return r;
    }
}

public interface ICodeFirst
{
    ICodeFirst SetStringDefaultLength(int length);
    ICodeFirst BackupTable(int maxBackupDataRows = int.MaxValue);
    ICodeFirst As(Type type, string newTableName);
    ICodeFirst As<T>(string newTableName);
    void InitTables(params Type[] entityTypes);
    void InitTables<T>();
    void InitTables<T, T2>();
    void InitTables<T, T2, T3>();
    void InitTables(Type entityType);
    void InitTablesWithAttr(params Type[] entityTypes);
}

public class CodeFirstProvider : ICodeFirst
{
    readonly SqlSugarProvider p;
    readonly Dictionary<Type, string> names = new();
    internal CodeFirstProvider(SqlSugarProvider p) { this.p = p; }
    /// <summary>
    /// The length is ignored in this stub and column types come from DbValue.SqlType alone;
    /// SqlSugar uses it for string columns declared without a length.
    /// </summary>
    public ICodeFirst SetStringDefaultLength(int length) => this;
    /// <summary>
    /// No backup is made here; SqlSugar copies the table's rows, up to the given count, to a backup
    /// table before it changes the table.
    /// </summary>
    public ICodeFirst BackupTable(int maxBackupDataRows = int.MaxValue) => this;
    public ICodeFirst As(Type type, string newTableName) { names[type] = newTableName; return this; }
    public ICodeFirst As<T>(string newTableName) => As(typeof(T), newTableName);
    public void InitTables(params Type[] entityTypes)
    {
        foreach (var t in entityTypes)
        {
            var name = names.TryGetValue(t, out var n) ? n : null;
            SqlSugarProvider.Forget(p.ConnStr, name ?? EntityMaintenance.Get(t).DbTableName);
            p.Table(EntityMaintenance.Get(t), name);
        }
        names.Clear();
    }
    public void InitTables<T>() => InitTables(typeof(T));
    public void InitTables<T, T2>() => InitTables(typeof(T), typeof(T2));
    public void InitTables<T, T2, T3>() => InitTables(typeof(T), typeof(T2), typeof(T3));
    public void InitTables(Type entityType) => InitTables(new[] { entityType });
    public void InitTablesWithAttr(params Type[] entityTypes)
    {
        foreach (var t in entityTypes) p.Owner.Provider(p.Owner.ConfigOf(t)).CodeFirst.InitTables(t);
    }
}

public class DbTableInfo
{
    public string Name { get; set; }
    public string Description { get; set; }
    public DbObjectType DbObjectType { get; set; }
}
public enum DbObjectType { Table, View, All }

public class DbColumnInfo
{
    public string TableName { get; set; }
    public string DbColumnName { get; set; }
    public string DataType { get; set; }
    public bool IsPrimarykey { get; set; }
    public bool IsNullable { get; set; }
    public bool IsIdentity { get; set; }
    public string DefaultValue { get; set; }
    public string ColumnDescription { get; set; }
    public int Length { get; set; }
}

public interface IDbMaintenance
{
    List<DbTableInfo> GetTableInfoList(bool isCache = true);
    List<DbTableInfo> GetViewInfoList(bool isCache = true);
    List<DbColumnInfo> GetColumnInfosByTableName(string tableName, bool isCache = true);
    bool IsAnyTable(string tableName, bool isCache = true);
    bool IsAnyColumn(string tableName, string column, bool isCache = true);
    bool DropTable(string tableName);
    bool DropTable<T>();
    bool TruncateTable(string tableName);
    bool TruncateTable<T>();
    bool CreateDatabase(string databaseName = null, string databaseDirectory = null);
}

public class DbMaintenanceProvider : IDbMaintenance
{
    readonly SqlSugarProvider p;
    internal DbMaintenanceProvider(SqlSugarProvider p) { this.p = p; }
    List<DbTableInfo> Objects(string type) => p.Read("SELECT name FROM sqlite_master WHERE type=@t AND name NOT LIKE 'sqlite_%'", new[] { new SugarParameter("@t", type) })
        .Rows.Select(r => new DbTableInfo { Name = (string)r[0], DbObjectType = type == "view" ? DbObjectType.View : DbObjectType.Table }).ToList();
    /// <summary>
    /// The isCache flag is ignored, so every call reads sqlite_master again, and Description is
    /// never filled; SqlSugar keeps these lists cached when the flag is true.
    /// </summary>
    public List<DbTableInfo> GetTableInfoList(bool isCache = true) => Objects("table");
    public List<DbTableInfo> GetViewInfoList(bool isCache = true) => Objects("view");
    public List<DbColumnInfo> GetColumnInfosByTableName(string tableName, bool isCache = true) =>
        p.Read($"PRAGMA table_info({SqlSugarProvider.Q(tableName)})").Rows.Select(r => new DbColumnInfo
        {
            TableName = tableName, DbColumnName = (string)r[1], DataType = r[2] as string, IsNullable = Convert.ToInt64(r[3]) == 0,
            DefaultValue = r[4]?.ToString(), IsPrimarykey = Convert.ToInt64(r[5]) > 0,
        }).ToList();
    public bool IsAnyTable(string tableName, bool isCache = true) => GetTableInfoList().Any(t => t.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase));
    public bool IsAnyColumn(string tableName, string column, bool isCache = true) => GetColumnInfosByTableName(tableName).Any(c => c.DbColumnName.Equals(column, StringComparison.OrdinalIgnoreCase));
    public bool DropTable(string tableName) { p.Exec($"DROP TABLE IF EXISTS {SqlSugarProvider.Q(tableName)}"); SqlSugarProvider.Forget(p.ConnStr, tableName); return true; }
    public bool DropTable<T>() => DropTable(EntityMaintenance.Get(typeof(T)).DbTableName);
    public bool TruncateTable(string tableName) { p.Exec($"DELETE FROM {SqlSugarProvider.Q(tableName)}"); return true; }
    public bool TruncateTable<T>() => TruncateTable(p.Table(EntityMaintenance.Get(typeof(T))));
    /// <summary>
    /// Nothing is created and the result is always true in this stub; SqlSugar creates the database
    /// when it does not exist.
    /// </summary>
    public bool CreateDatabase(string databaseName = null, string databaseDirectory = null) => true;
}

public interface IContextMethods
{
    List<Dictionary<string, object>> DataTableToDictionaryList(DataTable table);
    Task<List<Dictionary<string, object>>> DataTableToDictionaryListAsync(DataTable table);
    Dictionary<string, object> DataTableToDictionary(DataTable table);
    List<T> DataTableToList<T>(DataTable table);
    DataTable ListToDataTable<T>(List<T> list);
    string SerializeObject(object value);
    T DeserializeObject<T>(string value);
    T TranslateCopy<T>(T sourceObject);
}

public class ContextMethods : IContextMethods
{
    public List<Dictionary<string, object>> DataTableToDictionaryList(DataTable table) =>
        table.Rows.Cast<DataRow>().Select(r => table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r[c] is DBNull ? null : r[c])).ToList();
    public Task<List<Dictionary<string, object>>> DataTableToDictionaryListAsync(DataTable table) => Task.FromResult(DataTableToDictionaryList(table));
    public Dictionary<string, object> DataTableToDictionary(DataTable table) =>
        table.Rows.Cast<DataRow>().ToDictionary(r => r[0].ToString(), r => table.Columns.Count > 1 ? r[1] : null);
    public List<T> DataTableToList<T>(DataTable table) =>
        SqlSugarProvider.Map(typeof(T), table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(),
            table.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => v is DBNull ? null : v).ToArray()).ToList()).Cast<T>().ToList();
    public DataTable ListToDataTable<T>(List<T> list) => Rows.ToDataTable(list.Cast<object>().ToList(), typeof(T));
    public string SerializeObject(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
    public T DeserializeObject<T>(string value) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
    public T TranslateCopy<T>(T sourceObject) => DeserializeObject<T>(SerializeObject(sourceObject));
}

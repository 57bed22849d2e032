// Stand-in for SqlSugar: ISqlSugarClient and the one implementation behind every client kind (scope, client, per-config provider).
using System.Collections;
using System.Linq.Expressions;

namespace SqlSugar;

public partial interface ISqlSugarClient : IDisposable
{
    IAdo Ado { get; }
    AopProvider Aop { get; }
    ICodeFirst CodeFirst { get; }
    IDbMaintenance DbMaintenance { get; }
    EntityMaintenance EntityMaintenance { get; }
    QueryFilterProvider QueryFilter { get; }
    IContextMethods Utilities { get; }
    ConnectionConfig CurrentConnectionConfig { get; set; }
    Guid ContextID { get; set; }
    Dictionary<string, object> TempItems { get; }
    SqlSugarProvider Context { get; }
    ISugarQueryable<T> Queryable<T>();
    ISugarQueryable<T> Queryable<T>(string shortName);
    ISugarQueryable<T> Queryable<T>(ISugarQueryable<T> queryable);
    ISugarQueryable<T> Queryable<T>(ISugarQueryable<T> queryable, string shortName);
    QueryMethodInfo QueryableByObject(Type entityType);
    QueryMethodInfo QueryableByObject(Type entityType, string shortName);
    ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new();
    ISugarQueryable<T> SqlQueryable<T>(string sql, object parameters) where T : class, new();
    ISugarQueryable<T> UnionAll<T>(params ISugarQueryable<T>[] queryables);
    ISugarQueryable<T> UnionAll<T>(List<ISugarQueryable<T>> queryables);
    ISugarQueryable<T> Union<T>(params ISugarQueryable<T>[] queryables);
    ISugarQueryable<T> Union<T>(List<ISugarQueryable<T>> queryables);
    IInsertable<T> Insertable<T>(T insertObj) where T : class, new();
    IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new();
    IInsertable<T> Insertable<T>(T[] insertObjs) where T : class, new();
    IUpdateable<T> Updateable<T>() where T : class, new();
    IUpdateable<T> Updateable<T>(T updateObj) where T : class, new();
    IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new();
    IUpdateable<T> Updateable<T>(T[] updateObjs) where T : class, new();
    IUpdateable<T> Updateable<T>(Expression<Func<T, T>> columns) where T : class, new();
    IDeleteable<T> Deleteable<T>() where T : class, new();
    IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new();
    IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new();
    IDeleteable<T> Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new();
    IStorageable<T> Storageable<T>(T data) where T : class, new();
    IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new();
    IStorageable<T> Storageable<T>(T[] dataList) where T : class, new();
    IFastest<T> Fastest<T>() where T : class, new();
    ByObjectCommand InsertableByObject(object singleEntityObjectOrListObject);
    ByObjectCommand UpdateableByObject(object singleEntityObjectOrListObject);
    ByObjectCommand DeleteableByObject(object singleEntityObjectOrListObject);
    InsertNavProvider<T> InsertNav<T>(T data) where T : class, new();
    InsertNavProvider<T> InsertNav<T>(List<T> datas) where T : class, new();
    SplitTableHelper<T> SplitHelper<T>() where T : class, new();
    DynamicBuilder DynamicBuilder();
    ITenant AsTenant();
    SqlSugarClient CopyNew();
    SugarUnitOfWork CreateContext(bool isTran = true);
    SimpleClient<T> GetSimpleClient<T>() where T : class, new();
    void Open();
    void Close();
}

/// <summary>The common implementation of every client kind; P is the per-config provider that does the work.</summary>
public abstract partial class SugarContext : ISqlSugarClient
{
    internal abstract SqlSugarProvider P { get; }
    public abstract ITenant AsTenant();
    public IAdo Ado => P.AdoObj ??= new AdoProvider(P);
    public AopProvider Aop => P.Shared.Aop;
    public ICodeFirst CodeFirst => new CodeFirstProvider(P);
    public IDbMaintenance DbMaintenance => new DbMaintenanceProvider(P);
    public EntityMaintenance EntityMaintenance { get; } = new();
    public QueryFilterProvider QueryFilter => P.Shared.Filter;
    public IContextMethods Utilities { get; } = new ContextMethods();
    /// <summary>
    /// The getter reads the provider's shared config, but the setter ignores its value in this
    /// stub, while SqlSugar replaces the client's connection config.
    /// </summary>
    public ConnectionConfig CurrentConnectionConfig { get => P.Shared.Config; set { } }
    public Guid ContextID { get; set; } = Guid.NewGuid();
    public Dictionary<string, object> TempItems { get; } = new();
    public SqlSugarProvider Context => P;

    public ISugarQueryable<T> Queryable<T>() => new Query<T>(new QState(P, typeof(T)));
    /// <summary>
    /// The shortName alias is ignored in this stub, while SqlSugar uses it as the table's alias in
    /// the SQL it builds; the overload with a queryable and a shortName drops it the same way.
    /// </summary>
    public ISugarQueryable<T> Queryable<T>(string shortName) => Queryable<T>();
    public ISugarQueryable<T> Queryable<T>(ISugarQueryable<T> queryable) => ((Query<T>)queryable).MergeTable();
    public ISugarQueryable<T> Queryable<T>(ISugarQueryable<T> queryable, string shortName) => Queryable(queryable);
    public QueryMethodInfo QueryableByObject(Type entityType) => QueryableByObject(entityType, null);
    public QueryMethodInfo QueryableByObject(Type entityType, string shortName) => new(new Query<object>(new QState(P, entityType) { Alias = shortName }));
    public ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new() => SqlQueryable<T>(sql, null);
    public ISugarQueryable<T> SqlQueryable<T>(string sql, object parameters) where T : class, new()
    {
        var p = P; var pars = SqlSugarProvider.Params(parameters);
        var s = new QState(p, typeof(T));
        s.Source = cx => { var (n, r) = p.Read(sql, pars.Concat(s.QB.Parameters)); return SqlSugarProvider.Map(typeof(T), n, r); };
        return new Query<T>(s);
    }
    public ISugarQueryable<T> UnionAll<T>(params ISugarQueryable<T>[] queryables) => Union(queryables.ToList(), false);
    public ISugarQueryable<T> UnionAll<T>(List<ISugarQueryable<T>> queryables) => Union(queryables, false);
    public ISugarQueryable<T> Union<T>(params ISugarQueryable<T>[] queryables) => Union(queryables.ToList(), true);
    public ISugarQueryable<T> Union<T>(List<ISugarQueryable<T>> queryables) => Union(queryables, true);
    ISugarQueryable<T> Union<T>(List<ISugarQueryable<T>> qs, bool distinct)
    {
        // Union runs every query in memory and concatenates their rows (Distinct applied
        // afterwards for Union), whereas SqlSugar builds a single UNION or UNION ALL statement for
        // the database.
        var q = new Query<T>(new QState(P, typeof(T)) { Source = cx => qs.SelectMany(x => ((Query<T>)x).S.Run(cx)).ToList() });
        return distinct ? q.Distinct() : q;
    }
    public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => new Insertable<T>(P, new List<T> { insertObj });
    public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => new Insertable<T>(P, insertObjs);
    public IInsertable<T> Insertable<T>(T[] insertObjs) where T : class, new() => new Insertable<T>(P, insertObjs.ToList());
    public IUpdateable<T> Updateable<T>() where T : class, new() => new Updateable<T>(P, null);
    public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => new Updateable<T>(P, new List<T> { updateObj });
    public IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new() => new Updateable<T>(P, updateObjs);
    public IUpdateable<T> Updateable<T>(T[] updateObjs) where T : class, new() => new Updateable<T>(P, updateObjs.ToList());
    public IUpdateable<T> Updateable<T>(Expression<Func<T, T>> columns) where T : class, new() => Updateable<T>().SetColumns(columns);
    public IDeleteable<T> Deleteable<T>() where T : class, new() => new Deleteable<T>(P, null);
    public IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new() => new Deleteable<T>(P, new List<T> { deleteObj });
    public IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new() => new Deleteable<T>(P, deleteObjs);
    public IDeleteable<T> Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new() => Deleteable<T>().Where(expression);
    public IStorageable<T> Storageable<T>(T data) where T : class, new() => new Storageable<T>(P, new List<T> { data });
    public IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new() => new Storageable<T>(P, dataList);
    public IStorageable<T> Storageable<T>(T[] dataList) where T : class, new() => new Storageable<T>(P, dataList.ToList());
    public IFastest<T> Fastest<T>() where T : class, new() => new Fastest<T>(P);
    public ByObjectCommand InsertableByObject(object o) => new(P, o, DataFilterType.InsertByObject);
    public ByObjectCommand UpdateableByObject(object o) => new(P, o, DataFilterType.UpdateByObject);
    public ByObjectCommand DeleteableByObject(object o) => new(P, o, DataFilterType.DeleteByObject);
    public InsertNavProvider<T> InsertNav<T>(T data) where T : class, new() => new(P, new List<T> { data });
    public InsertNavProvider<T> InsertNav<T>(List<T> datas) where T : class, new() => new(P, datas);
    public SplitTableHelper<T> SplitHelper<T>() where T : class, new() => new();
    public DynamicBuilder DynamicBuilder() => new();
    /// <summary>A new client of the same configs and events, with its own connection and transaction.</summary>
    public SqlSugarClient CopyNew()
    {
        var o = P.Owner;
        var c = new SqlSugarClient(o.Configs, new System.Collections.Concurrent.ConcurrentDictionary<string, DbShared>(), null) { Current = P.Shared.Config, CopyOf = o };
        foreach (var kv in o.Shared) c.Shared[kv.Key] = new DbShared(kv.Value.Config).CopyFrom(kv.Value);
        return c;
    }
    public SugarUnitOfWork CreateContext(bool isTran = true) => new(this, isTran);
    public SimpleClient<T> GetSimpleClient<T>() where T : class, new() => new(this);
    /// <summary>
    /// Open, Close and Dispose do nothing in this stub, whereas SqlSugar opens, closes and releases
    /// the database connection.
    /// </summary>
    public void Open() { }
    public void Close() { }
    public void Dispose() { }
}

public partial class SqlSugarProvider { internal AdoProvider AdoObj; }

/// <summary>Insert/update/delete of an entity object or list known only at run time.</summary>
public class ByObjectCommand
{
    readonly SqlSugarProvider p; readonly List<object> items; readonly DataFilterType kind;
    internal ByObjectCommand(SqlSugarProvider p, object o, DataFilterType kind)
    {
        this.p = p; this.kind = kind;
        items = o is IEnumerable e && o is not string ? e.Cast<object>().ToList() : new List<object> { o };
    }
    public int ExecuteCommand() => items.GroupBy(i => i.GetType()).Sum(g => kind switch
    {
        DataFilterType.InsertByObject => Write.Insert(p, EntityMaintenance.Get(g.Key), g.ToList(), null, null, null),
        DataFilterType.UpdateByObject => Write.Update(p, EntityMaintenance.Get(g.Key), g.ToList(), null, null, null, null),
        _ => Write.Delete(p, EntityMaintenance.Get(g.Key), g.ToList(), null),
    });
    /// <summary>
    /// The command runs synchronously and its count comes back in an already completed task, unlike
    /// SqlSugar's asynchronous execution.
    /// </summary>
    public Task<int> ExecuteCommandAsync() => Task.FromResult(ExecuteCommand());
}

/// <summary>Split tables are one table here: the name of every split is the table's name.</summary>
public class SplitTableHelper<T> where T : class, new()
{
    /// <summary>
    /// The field value is ignored, whereas SqlSugar formats a separate table name per period from
    /// it.
    /// </summary>
    public string GetTableName(DateTime fieldValue) => EntityMaintenance.Get(typeof(T)).DbTableName;
    public string GetTableName(object fieldValue) => EntityMaintenance.Get(typeof(T)).DbTableName;
    public string GetDefaultTableName() => EntityMaintenance.Get(typeof(T)).DbTableName;
}

public class SplitTableInfo
{
    public string TableName { get; set; }
    public DateTime Date { get; set; }
}

public static class SplitTableInfoExtensions
{
    /// <summary>
    /// The given names are ignored and every table is returned, whereas SqlSugar keeps only the
    /// tables named.
    /// </summary>
    public static IEnumerable<SplitTableInfo> InTableNames(this IEnumerable<SplitTableInfo> tables, params string[] tableNames) => tables;
    public static IEnumerable<SplitTableInfo> InTableNames(this List<SplitTableInfo> tables, List<string> tableNames) => tables;
}

/// <summary>Builds a run-time entity class deriving from a given type, with its own table name.</summary>
public class DynamicBuilder
{
    static readonly System.Reflection.Emit.ModuleBuilder module = System.Reflection.Emit.AssemblyBuilder
        .DefineDynamicAssembly(new System.Reflection.AssemblyName("SqlSugarDynamic"), System.Reflection.Emit.AssemblyBuilderAccess.Run)
        .DefineDynamicModule("SqlSugarDynamic");
    static readonly Dictionary<string, Type> built = new();
    string table; Type baseType; readonly List<(string Name, Type Type)> props = new();
    /// <summary>
    /// Interfaces are ignored in this stub, whereas SqlSugar adds them to the built type.
    /// </summary>
    public DynamicBuilder CreateClass(string entityName, SugarTable table, Type baseType = null, Type[] interfaces = null)
    { this.table = string.IsNullOrEmpty(table?.TableName) ? entityName : table.TableName; this.baseType = baseType ?? typeof(object); return this; }
    /// <summary>
    /// The column, split-field and navigate arguments are ignored, so the built properties carry no
    /// SugarColumn or Navigate attribute, unlike SqlSugar's.
    /// </summary>
    public DynamicBuilder CreateProperty(string propertyName, Type properyType, SugarColumn column = null, bool isSplitField = false, Navigate navigate = null)
    { props.Add((propertyName, properyType)); return this; }
    /// <summary>
    /// The cache key is ignored; BuilderType reuses types by its own key of table, base type and
    /// properties instead, whereas SqlSugar caches by the given key.
    /// </summary>
    public DynamicBuilder WithCache(long cacheKey = 0) => this;
    public Type BuilderType()
    {
        lock (built)
        {
            var key = table + "|" + baseType.FullName + "|" + string.Join(",", props);
            if (built.TryGetValue(key, out var t)) return t;
            var tb = module.DefineType("Dyn_" + table + "_" + built.Count, System.Reflection.TypeAttributes.Public, baseType);
            tb.SetCustomAttribute(new System.Reflection.Emit.CustomAttributeBuilder(typeof(SugarTable).GetConstructor(new[] { typeof(string) })!, new object[] { table }));
            foreach (var (name, type) in props.Where(p => baseType.GetProperty(p.Name) == null))
            {
                var f = tb.DefineField("_" + name, type, System.Reflection.FieldAttributes.Private);
                var pb = tb.DefineProperty(name, System.Reflection.PropertyAttributes.None, type, null);
                const System.Reflection.MethodAttributes ma = System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.SpecialName | System.Reflection.MethodAttributes.HideBySig;
                var get = tb.DefineMethod("get_" + name, ma, type, Type.EmptyTypes);
                var il = get.GetILGenerator(); il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0); il.Emit(System.Reflection.Emit.OpCodes.Ldfld, f); il.Emit(System.Reflection.Emit.OpCodes.Ret);
                var set = tb.DefineMethod("set_" + name, ma, null, new[] { type });
                il = set.GetILGenerator(); il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0); il.Emit(System.Reflection.Emit.OpCodes.Ldarg_1); il.Emit(System.Reflection.Emit.OpCodes.Stfld, f); il.Emit(System.Reflection.Emit.OpCodes.Ret);
                pb.SetGetMethod(get); pb.SetSetMethod(set);
            }
            return built[key] = tb.CreateType();
        }
    }
}

// Stand-in for SqlSugar: entity metadata read from [SugarTable]/[SugarColumn]/[Navigate], cached per type, with compiled accessors.
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar;

public class EntityInfo
{
    public string EntityName { get; set; }
    public string DbTableName { get; set; }
    public string TableDescription { get; set; }
    public Type Type { get; set; }
    public bool IsDisabledDelete { get; set; }
    public bool IsDisabledUpdateAll { get; set; }
    public List<EntityColumnInfo> Columns { get; set; } = new();
    public List<SugarIndexAttribute> Indexs { get; set; } = new();
    // stored columns: not ignored, not navigation
    internal List<EntityColumnInfo> DbColumns;
    internal List<EntityColumnInfo> Keys;
    internal Func<object> Create;
    internal Dictionary<string, EntityColumnInfo> ByDbName, ByProp;
    internal EntityColumnInfo Column(string name) =>
        name != null && (ByDbName.TryGetValue(name, out var c) || ByProp.TryGetValue(name, out c)) ? c : null;
}

public class EntityColumnInfo
{
    public PropertyInfo PropertyInfo { get; set; }
    public string PropertyName { get; set; }
    public string DbColumnName { get; set; }
    public string OldDbColumnName { get; set; }
    public string DbTableName { get; set; }
    public string EntityName { get; set; }
    public string ColumnDescription { get; set; }
    public string DataType { get; set; }
    public string DefaultValue { get; set; }
    public bool IsPrimarykey { get; set; }
    public bool IsIdentity { get; set; }
    public bool IsIgnore { get; set; }
    public bool IsNullable { get; set; }
    public bool IsJson { get; set; }
    public bool IsArray { get; set; }
    public bool IsTreeKey { get; set; }
    public bool IsOnlyIgnoreInsert { get; set; }
    public bool IsOnlyIgnoreUpdate { get; set; }
    public bool InsertServerTime { get; set; }
    public bool UpdateServerTime { get; set; }
    public bool IsEnableUpdateVersionValidation { get; set; }
    public bool NoSerialize { get; set; }
    public int Length { get; set; }
    public int DecimalDigits { get; set; }
    public object ExtendedAttribute { get; set; }
    public string[] IndexGroupNameList { get; set; }
    public string[] UniqueGroupNameList { get; set; }
    public Navigate Navigat { get; set; }
    public Type UnderType { get; set; }
    public object SqlParameterDbType { get; set; }
    internal Func<object, object> Get;
    internal Action<object, object> Set;
    public object GetValue(object entity) => Get(entity);
    public void SetValue(object entity, object value) => Set(entity, value);
}

/// <summary>Entity metadata for a client.</summary>
public class EntityMaintenance
{
    static readonly ConcurrentDictionary<Type, EntityInfo> cache = new();
    internal static ConfigureExternalServices External;
    public EntityInfo GetEntityInfo<T>() => Get(typeof(T));
    public EntityInfo GetEntityInfo(Type type) => Get(type);
    public EntityInfo GetEntityInfoWithAttr(Type type) => Get(type);
    public string GetTableName<T>() => Get(typeof(T)).DbTableName;
    public string GetTableName(Type type) => Get(type).DbTableName;
    /// <summary>
    /// The entity name comes back unchanged here, with no mapping lookup. SqlSugar instead resolves
    /// the name through the client's mapping tables, and it can return a different table name.
    /// </summary>
    public string GetTableName(string entityName) => entityName;
    public string GetDbColumnName<T>(string propertyName) => Get(typeof(T)).Column(propertyName)?.DbColumnName ?? propertyName;
    public string GetDbColumnName(string propertyName, Type type) => Get(type).Column(propertyName)?.DbColumnName ?? propertyName;
    public string GetPropertyName<T>(string dbColumnName) => Get(typeof(T)).Column(dbColumnName)?.PropertyName ?? dbColumnName;
    public List<string> GetPrimaryKeys<T>() => Get(typeof(T)).Keys.Select(u => u.DbColumnName).ToList();
    public List<string> GetPrimaryKeys(Type type) => Get(type).Keys.Select(u => u.DbColumnName).ToList();
    public string GetTableDescription<T>() => Get(typeof(T)).TableDescription;

    internal static EntityInfo Get(Type type) => cache.GetOrAdd(type, Build);

    static EntityInfo Build(Type type)
    {
        var table = type.GetCustomAttribute<SugarTable>(true);
        var name = string.IsNullOrEmpty(table?.TableName) ? type.Name : table.TableName;
        // split tables are kept as one table: drop the date placeholders of the name
        if (name.Contains('{')) name = System.Text.RegularExpressions.Regex.Replace(name, @"_?\{\w+\}", "");
        var info = new EntityInfo
        {
            EntityName = type.Name, DbTableName = name, Type = type, TableDescription = table?.TableDescription,
            IsDisabledDelete = table?.IsDisabledDelete ?? false, IsDisabledUpdateAll = table?.IsDisabledUpdateAll ?? false,
            Indexs = type.GetCustomAttributes<SugarIndexAttribute>(true).ToList(),
        };
        if (type.IsClass && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null && !type.IsAbstract)
            info.Create = Expression.Lambda<Func<object>>(Expression.New(type)).Compile();
        var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0)
            .GroupBy(p => p.Name).Select(g => g.OrderBy(p => Depth(type, p.DeclaringType)).First());
        foreach (var p in props)
        {
            var a = (SugarColumn)Attribute.GetCustomAttribute(p, typeof(SugarColumn), true);
            var nav = (Navigate)Attribute.GetCustomAttribute(p, typeof(Navigate), true);
            var under = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            var col = new EntityColumnInfo
            {
                PropertyInfo = p, PropertyName = p.Name, DbColumnName = string.IsNullOrEmpty(a?.ColumnName) ? p.Name : a.ColumnName,
                DbTableName = name, EntityName = type.Name, ColumnDescription = a?.ColumnDescription, DataType = a?.ColumnDataType,
                DefaultValue = a?.DefaultValue, IsPrimarykey = a?.IsPrimaryKey ?? false, IsIdentity = a?.IsIdentity ?? false,
                IsIgnore = (a?.IsIgnore ?? false) || nav != null || !p.CanWrite || !p.CanRead, IsNullable = a?.IsNullable ?? false,
                IsJson = a?.IsJson ?? false, IsArray = a?.IsArray ?? false, IsTreeKey = a?.IsTreeKey ?? false,
                IsOnlyIgnoreInsert = a?.IsOnlyIgnoreInsert ?? false, IsOnlyIgnoreUpdate = a?.IsOnlyIgnoreUpdate ?? false,
                InsertServerTime = a?.InsertServerTime ?? false, UpdateServerTime = a?.UpdateServerTime ?? false,
                Length = a?.Length ?? 0, DecimalDigits = a?.DecimalDigits ?? 0, ExtendedAttribute = a?.ExtendedAttribute,
                IndexGroupNameList = a?.IndexGroupNameList, UniqueGroupNameList = a?.UniqueGroupNameList, NoSerialize = a?.NoSerialize ?? false,
                OldDbColumnName = a?.OldColumnName, Navigat = nav, UnderType = under,
            };
            var o = Expression.Parameter(typeof(object));
            var v = Expression.Parameter(typeof(object));
            var inst = Expression.Convert(o, p.DeclaringType!);
            if (p.CanRead && p.GetMethod!.IsPublic)
                col.Get = Expression.Lambda<Func<object, object>>(Expression.Convert(Expression.Property(inst, p), typeof(object)), o).Compile();
            else col.Get = _ => null;
            if (p.CanWrite && p.SetMethod!.IsPublic && !type.IsValueType)
                col.Set = Expression.Lambda<Action<object, object>>(Expression.Assign(Expression.Property(inst, p),
                    Expression.Convert(Expression.Call(typeof(DbValue).GetMethod(nameof(DbValue.To))!, v, Expression.Constant(p.PropertyType)), p.PropertyType)), o, v).Compile();
            else col.Set = (_, _) => { };
            External?.EntityService?.Invoke(p, col);
            info.Columns.Add(col);
        }
        External?.EntityNameService?.Invoke(type, info);
        foreach (var c in info.Columns) c.DbTableName = info.DbTableName;
        info.DbColumns = info.Columns.Where(c => !c.IsIgnore && c.Navigat == null && DbValue.IsStorable(c)).ToList();
        info.Keys = info.DbColumns.Where(c => c.IsPrimarykey).ToList();
        info.ByDbName = new(StringComparer.OrdinalIgnoreCase);
        info.ByProp = new(StringComparer.OrdinalIgnoreCase);
        foreach (var c in info.DbColumns) info.ByDbName.TryAdd(c.DbColumnName, c);
        foreach (var c in info.Columns) info.ByProp.TryAdd(c.PropertyName, c);
        return info;
    }

    static int Depth(Type t, Type declaring)
    {
        int d = 0;
        for (var x = t; x != null && x != declaring; x = x.BaseType) d++;
        return d;
    }
}

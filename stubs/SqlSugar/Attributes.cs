// Stand-in for SqlSugar: the attributes, enums and small models that entities and callers use.
namespace SqlSugar;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
public class SugarTable : Attribute
{
    public SugarTable() { }
    public SugarTable(string tableName) { TableName = tableName; }
    public SugarTable(string tableName, string tableDescription) { TableName = tableName; TableDescription = tableDescription; }
    public SugarTable(string tableName, string tableDescription, bool isDisabledDelete) : this(tableName, tableDescription) { IsDisabledDelete = isDisabledDelete; }
    public string TableName { get; set; }
    public string TableDescription { get; set; }
    public bool IsDisabledDelete { get; set; }
    public bool IsDisabledUpdateAll { get; set; }
    public bool IsCreateTableFiledSort { get; set; }
}

[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class SugarColumn : Attribute
{
    public string ColumnName { get; set; }
    public string ColumnDescription { get; set; }
    public bool IsPrimaryKey { get; set; }
    public bool IsIdentity { get; set; }
    public bool IsIgnore { get; set; }
    public bool IsNullable { get; set; }
    public int Length { get; set; }
    public int DecimalDigits { get; set; }
    public bool IsJson { get; set; }
    public bool IsArray { get; set; }
    public string ColumnDataType { get; set; }
    public string DefaultValue { get; set; }
    public bool IsOnlyIgnoreInsert { get; set; }
    public bool IsOnlyIgnoreUpdate { get; set; }
    public bool IsTreeKey { get; set; }
    public string OldColumnName { get; set; }
    public bool InsertServerTime { get; set; }
    public bool UpdateServerTime { get; set; }
    public bool IsEnableUpdateVersionValidation { get; set; }
    public bool NoSerialize { get; set; }
    public object ExtendedAttribute { get; set; }
    public string[] IndexGroupNameList { get; set; }
    public string[] UniqueGroupNameList { get; set; }
}

public enum NavigateType { OneToOne = 1, OneToMany = 2, ManyToOne = 3, ManyToMany = 4, Dynamic = 5 }

[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class Navigate : Attribute
{
    internal NavigateType NavigatType;
    internal string Name, Name2, AClassId, BClassId, WhereSql;
    internal Type MappingType;
    public Navigate(NavigateType navigatType, string name) { NavigatType = navigatType; Name = name; }
    public Navigate(NavigateType navigatType, string name, string name2) : this(navigatType, name) { Name2 = name2; }
    public Navigate(NavigateType navigatType, string name, string name2, string whereSql) : this(navigatType, name, name2) { WhereSql = whereSql; }
    public Navigate(Type mappingTableType, string typeAiD, string typeBId)
    { NavigatType = NavigateType.ManyToMany; MappingType = mappingTableType; AClassId = typeAiD; BClassId = typeBId; }
    public string GetName() => Name;
    public string GetName2() => Name2;
    public NavigateType GetNavigateType() => NavigatType;
    public Type GetMappingType() => MappingType;
    public string GetMappingAId() => AClassId;
    public string GetMappingBId() => BClassId;
    public string GetWhereSql() => WhereSql;
}

public enum OrderByType { Asc = 0, Desc = 1 }
public enum IndexType { Normal, Unique }
public enum DbLockType { Wait = 0, Error = 1 }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class SugarIndexAttribute : Attribute
{
    public string IndexName { get; set; }
    public Dictionary<string, OrderByType> IndexFields { get; set; } = new();
    public bool IsUnique { get; set; }
    public SugarIndexAttribute(string indexName, string fieldName, OrderByType sortType, bool isUnique = false)
    { IndexName = indexName; IndexFields[fieldName] = sortType; IsUnique = isUnique; }
    public SugarIndexAttribute(string indexName, string fieldName1, OrderByType sortType1, string fieldName2, OrderByType sortType2, bool isUnique = false)
        : this(indexName, fieldName1, sortType1, isUnique) { IndexFields[fieldName2] = sortType2; }
    public SugarIndexAttribute(string indexName, string fieldName1, OrderByType sortType1, string fieldName2, OrderByType sortType2, string fieldName3, OrderByType sortType3, bool isUnique = false)
        : this(indexName, fieldName1, sortType1, fieldName2, sortType2, isUnique) { IndexFields[fieldName3] = sortType3; }
}

/// <summary>The entity lives in the database of another connection config.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class TenantAttribute : Attribute
{
    public object configId { get; set; }
    public TenantAttribute(object configId) { this.configId = configId; }
}

public enum SplitType { Day, Week, Month, Month_6, Season, Year }

/// <summary>Split tables are kept as one table here; the attribute only marks the entity.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SplitTableAttribute : Attribute
{
    public SplitType SplitType { get; set; }
    public Type CustomSplitTableService { get; set; }
    public SplitTableAttribute(SplitType splitType) { SplitType = splitType; }
    public SplitTableAttribute(SplitType splitType, Type customSplitTableService) : this(splitType) { CustomSplitTableService = customSplitTableService; }
}

[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class SplitFieldAttribute : Attribute { }

public enum DbType { MySql, SqlServer, Sqlite, Oracle, PostgreSQL, Dm, Kdbndp, Oscar, MySqlConnector, Access, OpenGauss, QuestDB, HG, ClickHouse, GBase, Odbc, OceanBaseForOracle, TDengine, GaussDB, OceanBase, Tidb, Vastbase, PolarDB, Doris, Xugu, GoldenDB, TDSQLForPGODBC, TDSQL, HANA, DB2, GaussDBNative, DuckDB, MongoDb, Custom = 900 }
public enum InitKeyType { SystemTable, Attribute }
public enum JoinType { Inner = 0, Left = 1, Right = 2, Full = 3, Cross = 4 }
public enum WhereType { And = 0, Or = 1, None = 2 }
public enum ConditionalType
{
    Equal = 0, Like = 1, GreaterThan = 2, GreaterThanOrEqual = 3, LessThan = 4, LessThanOrEqual = 5, In = 6, NotIn = 7,
    LikeLeft = 8, LikeRight = 9, NoEqual = 10, IsNullOrEmpty = 11, IsNot = 12, NoLike = 13, EqualNull = 14, InLike = 15, Range = 16
}
public enum DataFilterType { UpdateByObject = 0, InsertByObject = 1, DeleteByObject = 2 }
public enum IsolationLevel { Unspecified, Chaos, ReadUncommitted, ReadCommitted, RepeatableRead, Serializable, Snapshot }

public static class SqlWith
{
    public const string NoLock = "WITH(NOLOCK) ";
    public const string HoldLock = "WITH(HOLDLOCK)";
    public const string PagLock = "WITH(PAGLOCK)";
    public const string ReadPast = "WITH(READPAST)";
    public const string TabLockX = "WITH(TABLOCKX)";
    public const string UpdLock = "WITH(UPDLOCK)";
    public const string RowLock = "WITH(ROWLOCK)";
    public const string Null = "Non";
}

/// <summary>A value that an async method fills for its caller (the total of a page).</summary>
public class RefAsync<T>
{
    public RefAsync() { }
    public RefAsync(T value) { Value = value; }
    public T Value { get; set; }
    public static implicit operator RefAsync<T>(T value) => new(value);
    public static implicit operator T(RefAsync<T> value) => value.Value;
    public override string ToString() => Value?.ToString();
}

public class DbResult<T>
{
    public bool IsSuccess { get; set; }
    public Exception ErrorException { get; set; }
    public string ErrorMessage { get; set; }
    public T Data { get; set; }
}

public class SqlSugarException : Exception
{
    public string Sql { get; set; }
    public object Parametres { get; set; }
    public SqlSugarException(string message) : base(message) { }
    public SqlSugarException(string message, Exception inner) : base(message, inner) { }
}

public class SugarParameter
{
    public SugarParameter(string name, object value) { ParameterName = name; Value = value; }
    public string ParameterName { get; set; }
    public object Value { get; set; }
    public System.Data.ParameterDirection Direction { get; set; } = System.Data.ParameterDirection.Input;
    public System.Data.DbType DbType { get; set; }
}

/// <summary>Join list for the old Queryable&lt;T1,T2,..&gt;((a,b,..) => new JoinQueryInfos(type, on, ...)) form.</summary>
public class JoinQueryInfos
{
    public JoinQueryInfos(JoinType type, bool on) { }
    public JoinQueryInfos(JoinType type, bool on, JoinType type2, bool on2) { }
    public JoinQueryInfos(JoinType type, bool on, JoinType type2, bool on2, JoinType type3, bool on3) { }
    public JoinQueryInfos(JoinType type, bool on, JoinType type2, bool on2, JoinType type3, bool on3, JoinType type4, bool on4) { }
    public JoinQueryInfos(JoinType type, bool on, JoinType type2, bool on2, JoinType type3, bool on3, JoinType type4, bool on4, JoinType type5, bool on5) { }
    public JoinQueryInfos(JoinType type, bool on, JoinType type2, bool on2, JoinType type3, bool on3, JoinType type4, bool on4, JoinType type5, bool on5, JoinType type6, bool on6) { }
    public JoinQueryInfos(JoinType type, bool on, JoinType type2, bool on2, JoinType type3, bool on3, JoinType type4, bool on4, JoinType type5, bool on5, JoinType type6, bool on6, JoinType type7, bool on7) { }
}

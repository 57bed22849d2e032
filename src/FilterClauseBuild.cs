using Newtonsoft.Json;

namespace Lanvirex.Application;

// 列信息
public class QueryColumnInfo
{
    /// <summary>
    /// 字段名
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    /// 属性名
    /// </summary>
    public string PropertyName { get; set; }

    /// <summary>
    /// 显示名
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 查询字段名（此属性用于指定select后面的字段名格式）
    /// </summary>
    public string SelectFieldName { get; set; }

    /// <summary>
    /// 数据类型
    /// </summary>
    public Type DataType { get; set; }
    
    /// <summary>
    /// 是否为主键字段
    /// </summary>
    public bool IsPrimaryKey { get; set; }

    /// <summary>
    /// 是否为外键
    /// </summary>
    public bool IsForeignKey { get; set; }
    
    /// <summary>
    /// 是否可以为null
    /// </summary>
    public bool IsNullable { get; set; }
    
    /// <summary>
    /// 数据表信息
    /// </summary>
    public QueryTableInfo TableInfo { get; set; }
    
    /// <summary>
    /// 计算字段或关联对象字段
    /// </summary>
    public bool IsVirtual { get; set; }
    
    public override string ToString()
    {
        // DataType is dereferenced without a null check, so a column whose DataType is unset
        // throws here instead of printing.
        return $"{Title}: {FieldName}, {SelectFieldName}, {DataType.FullName}";
    }
}

/// <summary>
/// One filter condition; conditions sharing a non-empty OrGroup are meant to be joined with OR, the
/// rest with AND.
/// </summary>
public class QueryCondition
{
    /// <summary>
    /// 字段名(格式: TableAsName.FieldName或者FieldName，关联对象属性试用\.作为路径分隔符，
    /// 例: SelectStuInfo01Management.Animal.Name，
    ///    表示查询SelectStuInfo01Management表关联Animal表的Name字段
    /// </summary>
    public string FieldName { get; set; }
    /// <summary>
    /// 操作类型(默认为=)
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public DataQueryOp Op { get; set; }
    /// <summary>
    /// 字段值
    /// </summary>
    public object Value { get; set; }
    /// <summary>
    /// OR组，相同OR组ID的条件以OR连接
    /// </summary>
    public string OrGroup { get; set; } = "";

    /// <summary>
    /// Parameterless constructor lets Newtonsoft.Json create the object before setting properties
    /// from the request body.
    /// </summary>
    public QueryCondition()
    {
    }

    /// <summary>
    /// An empty orGroup keeps the condition out of every OR group; Op has no default argument, so
    /// callers must pass it explicitly.
    /// </summary>
    public QueryCondition(string fieldName, DataQueryOp op, object value, string orGroup = "")
    {
        FieldName = fieldName;
        Op = op;
        Value = value;
        OrGroup = orGroup;
    }
}

/// <summary>
/// 字段排序信息
/// </summary>
public class QueryOrderBy
{
    public QueryOrderBy()
    {
    }
    /// <summary>
    /// Sort defaults to Asc, so new QueryOrderBy("Name") orders ascending.
    /// </summary>
    public QueryOrderBy(string fieldName, QuerySortType sort = QuerySortType.Asc) {
        FieldName = fieldName;
        Sort = sort;
    }

    /// <summary>
    /// 字段，格式请参考QueryCondition的FieldName属性
    /// </summary>
    public string FieldName { get; set; }
    /// <summary>
    /// 排序类型（Asc升序/Desc降序）
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public QuerySortType Sort { get; set; }
}

/// <summary>
/// 数据表信息
/// </summary>
public class QueryTableInfo
{
    /// <summary>
    /// AsName is the alias that ParentTableAsName and the field name prefixes in QueryCondition
    /// refer to.
    /// </summary>
    public string TableName { get; set; }
    public string AsName { get; set; }
    public Type EntityType { get; set; }

    /// <summary>
    /// 是否为根表，根表不需要构建Join语句
    /// </summary>
    public bool IsRootTable { get; set; }

    /// <summary>
    /// 是否为入口站，入口站需要从此表开始构建查询，非入口表都缺通过Nav导航属性加载
    /// 
    /// 添加此属性主要用于报表查询，比如查询AllergyPromptsAlarmInquiry，此报表是一个自定义SQL的查询，
    /// 在处理AllergyPromptsAlarmInquiry的字段时发现是AllergyPromptsAlarm的AllergyPromptsAlarmInquiry的
    /// 虚拟集合字段，但现实中AllergyPromptsAlarmInquiry是一个独立SQL查询，这是和常规虚拟集合字段不一样
    /// 的是，ORM是没有纳入管理的，所以处理虚拟集合导航最决于是否为入口表，如果是则说明无法从当前表找到
    /// 它的引用，则不处理
    /// </summary>
    public bool IsEntryTable { get; set; }
    
    /// <summary>
    /// 依赖表（即当前表相关联的表，它们之间的关系可以是依赖，也可以是被依赖）
    /// </summary>
    public List<QueryTableInfo> DependencyTableInfos { get; set; }
    
    /// <summary>
    /// 被引用字段列名（如果有，当前表被哪个字段引用）
    /// </summary>
    public string ParentColName { get; set; }
    
    /// <summary>
    /// 被引用字段列名描文本（如果有，当前表被哪个字段引用的描文本）
    /// </summary>
    public string ParentColDescription { get; set; }
    
    /// <summary>
    /// 父级表的AS名
    /// </summary>
    public string ParentTableAsName { get; set; }
    
    /// <summary>
    /// 父表被引用的列名
    /// </summary>
    public string ParentRefColName { get; set; }
    
    /// <summary>
    /// 引用列名(IsExtend==false)
    /// </summary>
    /// <remarks>
    /// 例：父表.ParentRefColName = 当前表.RefColName
    /// </remarks>
    public string RefColName { get; set; }
    
    public override string ToString()
    {
        // Only non-root tables have a join relation to show, e.g. "Animal AS a1, Rel: t0.AnimalId
        // = a1.Id".
        if (!IsRootTable) {
            return $"{TableName} AS {AsName}, Rel: {ParentTableAsName}.{ParentRefColName} = {AsName}.{RefColName}";
        }
        return TableName + " AS " + AsName;
    }
}

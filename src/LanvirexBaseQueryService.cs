using Admin.NET.Core;
using Lanvirex.Application.Model;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// Base of the services (each one a dynamic API controller): the repository of the entity and the custom page query (customQueryPage), whose
/// columns, joins, conditions and order come from the query definition (GetQueryDefine) and the client's input.
/// </summary>
public class LanvirexBaseQueryService<TEntity> : IDynamicApiController where TEntity : class, new()
{
    protected IServiceProvider ServiceProvider { get; }

    public SqlSugarRepository<TEntity> Rep { get; }

    public LanvirexBaseQueryService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep)
    {
        ServiceProvider = serviceProvider;
        Rep = rep;
    }

    /// <summary>
    /// 自定义分页查询
    /// </summary>
    [HttpPost("customQueryPage")]
    public virtual async Task<SqlSugarPagedList<Dictionary<string, object>>> CustomQueryPage(CustomPageInput input)
    {
        BeforeCustomQueryPageBuildQueryable(input);
        var columnInfos = GetQueryColumnInfos();
        var query = Rep.Context.Queryable<object>();
        query.FillJoin(columnInfos.Values.Where(u => u.TableInfo?.IsRootTable == true).Take(1).ToList());
        query.Select(columnInfos, GetCustomQueryPageSelectFieldNames(input, columnInfos));
        // Soft-deleted rows of the root table are never shown.
        if (columnInfos.TryGetValue(nameof(EntityBase.IsDelete), out var isDelete) && isDelete.TableInfo.IsRootTable)
            query.Where(columnInfos, [new QueryCondition(nameof(EntityBase.IsDelete), DataQueryOp.Equals, false)]);
        if (input.Conditions.Count > 0) query.Where(columnInfos, input.Conditions);
        query.AddTenantFilter(columnInfos);
        BeforeCustomQueryPage(columnInfos, input, query);
        if (input.OrderBys.Count > 0) query.OrderBy(columnInfos, input.OrderBys);
        else if (!string.IsNullOrWhiteSpace(input.Field)) query.OrderBuilder(columnInfos, input);
        else if (columnInfos.ContainsKey("Id")) query.OrderBy(columnInfos, new QueryOrderBy("Id", QuerySortType.Desc));
        var result = await query.ToPagedListAsync(input.Page, input.PageSize);
        AfterCustomQueryPage(columnInfos, input, result);
        return result;
    }

    /// <summary>
    /// 自定义查询配置：列表列与默认搜索列
    /// </summary>
    [HttpGet("getCustomQueryConfig")]
    public virtual Task<CustomQueryConfig> GetCustomQueryConfig([FromQuery] string tableId)
    {
        var columnInfos = GetQueryColumnInfos();
        return Task.FromResult(new CustomQueryConfig
        {
            IsShowCheck = true,
            IsShowSeq = true,
            ListColumns = GetCustomQueryListColumns(columnInfos),
            DefaultSearchColumns = GetCustomQueryDefaultSearchColumns(columnInfos),
        });
    }

    /// <summary>The query columns of TEntity by field name.</summary>
    protected IDictionary<string, QueryColumnInfo> GetQueryColumnInfos() => GetQueryDefine().GetQueryColumnInfos(Rep.Context, typeof(TEntity));

    /// <summary>查询定义器</summary>
    protected virtual IQueryDefine GetQueryDefine() => new DefaultQueryDefine();

    /// <summary>Runs before the query is built (may change the input).</summary>
    protected virtual void BeforeCustomQueryPageBuildQueryable(CustomPageInput input) { }

    /// <summary>Runs after the columns, joins and conditions are on the query, before the order and the paging.</summary>
    protected virtual void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query) { }

    /// <summary>Runs on the page of rows before it is returned.</summary>
    protected virtual void AfterCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, SqlSugarPagedList<Dictionary<string, object>> result) { }

    /// <summary>The selected fields: the input's, else the defaults; the root key "Id" always.</summary>
    protected virtual List<string> GetCustomQueryPageSelectFieldNames(CustomPageInput input, IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var fieldNames = (input.FieldNames.Count > 0 ? input.FieldNames : GetCustomQueryDefaultFieldNames(columnInfos)).ToList();
        if (columnInfos.ContainsKey("Id") && !fieldNames.Contains("Id", StringComparer.OrdinalIgnoreCase)) fieldNames.Insert(0, "Id");
        return fieldNames.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>The fields shown by default: the root table's columns.</summary>
    protected virtual List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos) =>
        columnInfos.Values.Where(u => !u.IsVirtual && u.TableInfo?.IsRootTable == true).Select(u => u.FieldName).ToList();

    /// <summary>The search inputs shown by default (none).</summary>
    protected virtual List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos) => [];

    /// <summary>A list column per query column; the ones not among the default fields are hidden, enums get their options.</summary>
    protected virtual List<ListColumn> GetCustomQueryListColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var defaultFieldNames = new HashSet<string>(GetCustomQueryDefaultFieldNames(columnInfos), StringComparer.OrdinalIgnoreCase);
        return columnInfos.Values.Select(u => new ListColumn
        {
            FieldName = u.FieldName,
            Title = u.Title,
            Sortable = !u.IsVirtual,
            IsHide = !defaultFieldNames.Contains(u.FieldName),
            FieldDataType = DataTypeOf(u.DataType),
            Format = u.DataType == typeof(DateTime) || u.DataType == typeof(DateTimeOffset) ? FormatType.DateTime : null,
            OptionType = u.DataType?.IsEnum == true ? u.DataType.Name : null,
            Options = u.DataType?.IsEnum == true ? System.Enum.GetValues(u.DataType).Cast<object>().Distinct()
                .Select(v => new SelectOption { Value = Convert.ToInt32(v), Title = EnumTitle(u.DataType, v) }).ToList() : null,
        }).ToList();
    }

    private static FieldDataType DataTypeOf(Type t)
    {
        if (t == null || t == typeof(string)) return FieldDataType.String;
        if (t.IsEnum) return FieldDataType.Enum;
        if (t == typeof(bool)) return FieldDataType.Boolean;
        if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) return FieldDataType.Date;
        return t.IsPrimitive || t == typeof(decimal) ? FieldDataType.Number : FieldDataType.String;
    }

    private static string EnumTitle(Type enumType, object value)
    {
        var name = System.Enum.GetName(enumType, value);
        var field = enumType.GetField(name);
        return (field?.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false).FirstOrDefault() as System.ComponentModel.DescriptionAttribute)?.Description ?? name;
    }
}

/*
 * Builds dynamic SqlSugar queries over untyped rows from a dictionary of column descriptions keyed
 * by field name. The select, filter and sort helpers each turn field names into SqlSugar models,
 * apply them, and then call FillJoin so the tables those columns come from are left-joined.
 * FillJoin skips any alias that is already joined, so calling several helpers on one query does
 * not repeat joins. Where ANDs plain conditions and ORs conditions that share an OrGroup, and
 * BuildConditionalModel maps each operator, expanding Between and the "OrNull" operators into
 * nested trees. The paging helpers run the query, copy rows into case-insensitive dictionaries,
 * optionally mask them, and work out page flags.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using SqlSugar;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace Lanvirex.Application;

public static class SqlSugarExtension
{
    /// <summary>
    /// Maps a short class name to its assembly-qualified name. It is filled by InitEntityTypeNames.
    /// </summary>
    public static readonly ConcurrentDictionary<string, string> EntityTypeNames = new();

    /// <summary>
    /// 初始化实体类型名称字典
    /// </summary>
    public static void InitEntityTypeNames()
    {
        // Takes only concrete classes. Passing false means SugarTable must be declared on the
        // class itself, because an attribute inherited from a base class does not count.
        foreach (var type in App.EffectiveTypes.Where(u => !u.IsInterface && !u.IsAbstract && u.IsClass && u.IsDefined(typeof(SugarTable), false)).ToList())
        {
            // Uses indexer assignment rather than Add, so two types with the same short name do
            // not throw; the one enumerated last wins.
            EntityTypeNames[type.Name] = type.AssemblyQualifiedName;
        }
    }

    /// <summary>
    /// Sets the main table (FROM) from the root table info and left-joins every other table after
    /// its own dependency chain. Each join is ON parentAlias.parentColumn = alias.column.
    /// </summary>
    public static ISugarQueryable<object> FillJoin(this ISugarQueryable<object> query,
      IList<QueryTableInfo> usedTableInfos)
    {
        QueryTableInfo rootTableInfo = usedTableInfos.FirstOrDefault(u => u.IsRootTable);

        List<QueryTableInfo> joinTableInfos = usedTableInfos
            .Where(u => !u.IsRootTable)
            .ToList();

        // Only the first call on a query sets the main table. Later calls from Where or OrderBy
        // leave it as it is, and nothing is set if no root table was passed in.
        if (query.QueryBuilder.AsTables.Count == 0 && rootTableInfo != null)
        {
            query.AS(rootTableInfo.TableName, rootTableInfo.AsName);
        }

        // Tables with fewer dependencies are joined first, so aliases they introduce exist before
        // deeper tables reference them.
        foreach (var tableInfo in SortTableInfo(joinTableInfos))
        {
            // Checking the alias first lets Select, Where and OrderBy each call FillJoin on the
            // same query without adding a duplicate join for the same alias.
            if (!query.QueryBuilder.JoinQueryInfos.Any(u => u.ShortName == tableInfo.AsName))
            {
                // A table's dependency list may hold its own root, which can still supply the main
                // table if none has been set yet.
                QueryTableInfo depRootTableInfo = tableInfo.DependencyTableInfos.FirstOrDefault(u => u.IsRootTable);

                List<QueryTableInfo> depJoinTableInfos = tableInfo.DependencyTableInfos
                    .Where(u => !u.IsRootTable)
                    .ToList();

                if (query.QueryBuilder.AsTables.Count == 0 && depRootTableInfo != null)
                {
                    query.AS(depRootTableInfo.TableName, depRootTableInfo.AsName);
                }

                // The intermediate tables are joined in list order before the table itself,
                // because its ON clause refers to the alias of its parent table.
                foreach (var depTableInfo in depJoinTableInfos)
                {
                    if (!query.QueryBuilder.JoinQueryInfos.Any(u => u.ShortName == depTableInfo.AsName))
                    {
                        // The ON condition is an "Equals" function model over two qualified
                        // columns. For example, parent alias "o" with column "CustomerId" and
                        // alias "c" with column "Id" give o.CustomerId = c.Id.
                        query.AddJoinInfo(depTableInfo.TableName, depTableInfo.AsName,
                            ObjectFuncModel.Create("Equals", depTableInfo.ParentTableAsName + "." + depTableInfo.ParentRefColName,
                                depTableInfo.AsName + "." + depTableInfo.RefColName),
                            JoinType.Left);
                    }
                }

                // The target table is joined last, after the dependencies it relies on.
                query.AddJoinInfo(tableInfo.TableName, tableInfo.AsName,
                    ObjectFuncModel.Create("Equals", tableInfo.ParentTableAsName + "." + tableInfo.ParentRefColName,
                        tableInfo.AsName + "." + tableInfo.RefColName),
                    JoinType.Left);
            }
        }
        return query;
    }

    /// <summary>
    /// Reduces the columns to their distinct tables, as decided by QueryTableInfoCompare, so a
    /// table used by several columns is passed to FillJoin once.
    /// </summary>
    public static ISugarQueryable<object> FillJoin(this ISugarQueryable<object> query,
        IList<QueryColumnInfo> usedColumnInfos)
    {
        List<QueryTableInfo> usedTableInfos = usedColumnInfos
            .Select(u => u.TableInfo)
            .Distinct(new QueryTableInfoCompare())
            .ToList();

        return FillJoin(query, usedTableInfos);
    }

    /// <summary>
    /// Unknown field names throw a localized error. Virtual columns are skipped completely, so they
    /// add neither a select entry nor a join.
    /// </summary>
    public static ISugarQueryable<object> Select(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos,
        IList<string> fieldNames, Func<QueryColumnInfo, SelectModel>? createSelectModel = null)
    {
        List<QueryColumnInfo> usedColumnInfos = [];
        List<SelectModel> selectModels = [];

        foreach (var fieldName in fieldNames)
        {
            if (!columnInfos.TryGetValue(fieldName, out QueryColumnInfo columnInfo))
            {
                throw Oops.Bah(L.Text["查询字段: {0} 在查询源中不存在", fieldName]);
            }

            if (!columnInfo.IsVirtual)
            {
                usedColumnInfos.Add(columnInfo);

                // By default the column's SelectFieldName is selected and aliased to FieldName. A
                // caller-supplied factory replaces that mapping for every non-virtual column.
                selectModels.Add(createSelectModel == null ? new SelectModel
                {
                    FieldName = columnInfo.SelectFieldName,
                    AsName = columnInfo.FieldName
                } : createSelectModel.Invoke(columnInfo));
            }
        }

        query.Select(selectModels);

        FillJoin(query, usedColumnInfos);

        return query;
    }

    /// <summary>
    /// Every field is checked before any condition is built, so one unknown field throws before the
    /// query is changed.
    /// </summary>
    public static ISugarQueryable<object> Where(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos,
        IList<QueryCondition> queryConditions)
    {
        List<QueryColumnInfo> usedColumnInfos = [];
        List<IConditionalModel> conditionalModels = [];

        foreach (var queryCondition in queryConditions)
        {
            if (!columnInfos.TryGetValue(queryCondition.FieldName, out QueryColumnInfo columnInfo))
            {
                throw Oops.Bah(L.Text["条件字段: {0} 在查询源中不存在", queryCondition.FieldName]);
            }
            usedColumnInfos.Add(columnInfo);
        }

        // 对queryConditions进行分组并统一处理其中的OR查询条件
        List<object> groupedConditions = [];
        // Each OR group's list goes into groupedConditions when its first member is met, and later
        // members are added to that same list. This keeps the order in which groups first appear.
        // For example, A, B(g1), C, D(g1) gives [A, [B, D], C], which means A AND (B OR D) AND C.
        Dictionary<string, List<QueryCondition>> orGroups = [];

        foreach (var condition in queryConditions)
        {
            if (string.IsNullOrEmpty(condition.OrGroup))
            {
                groupedConditions.Add(condition);
            }
            else
            {
                if (!orGroups.ContainsKey(condition.OrGroup))
                {
                    orGroups[condition.OrGroup] = [];
                    groupedConditions.Add(orGroups[condition.OrGroup]);
                }
                orGroups[condition.OrGroup].Add(condition);
            }
        }

        // All top-level items go into one tree. Nulls, which come from a Between with a null
        // value, are removed before numbering, so the first surviving entry gets WhereType.None
        // and the rest get And.
        var conditionalTree = new ConditionalTree { ConditionalList = [] };
        conditionalModels.Add(conditionalTree);
        conditionalTree.ConditionalList
                       .AddRange(groupedConditions
                                .SelectMany(u => u is QueryCondition condition
                                           ? new List<IConditionalModel> { BuildConditionalModel(columnInfos, condition) }
                                           : BuildConditionGroupModels(columnInfos, (ICollection<QueryCondition>)u))
                                .Where(u => u != null)
                                .Select((u, index) => new KeyValuePair<WhereType, IConditionalModel>(
                                    index == 0 ? WhereType.None : WhereType.And, u
                                )));

        // The single tree is added as its own Where. Calling Where again, for example from
        // AddTenantFilter, adds a separate filter.
        query.Where(conditionalModels);

        FillJoin(query, usedColumnInfos);

        return query;
    }

    /// <summary>
    /// An empty group gives an empty list, so it adds nothing. Otherwise it returns one tree that
    /// ORs the group's non-null conditions.
    /// </summary>
    private static List<IConditionalModel> BuildConditionGroupModels(IDictionary<string, QueryColumnInfo> columnInfos, ICollection<QueryCondition> queryConditions)
    {
        List<IConditionalModel> conditionalModels = [];
        if (queryConditions.Count == 0)
        {
            return conditionalModels;
        }

        // 处理OR组条件
        List<IConditionalModel> orConditionalModels = [];
        foreach (var queryCondition in queryConditions)
        {
            var conditionalModel = BuildConditionalModel(columnInfos, queryCondition);
            if (conditionalModel != null)
            {
                orConditionalModels.Add(conditionalModel);
            }
        }

        conditionalModels.Add(new ConditionalTree
        {
            ConditionalList = orConditionalModels
                .Select((item, index) => new KeyValuePair<WhereType, IConditionalModel>(index == 0 ? WhereType.None : WhereType.Or, item))
                .ToList()
        });

        return conditionalModels;
    }

    /// <summary>
    /// Returns null only for a Between whose value is null. It throws when a Between value is not
    /// an IList or does not hold exactly two items. The field was already validated by Where, so
    /// the indexer lookup below can be used directly.
    /// </summary>
    private static IConditionalModel BuildConditionalModel(IDictionary<string, QueryColumnInfo> columnInfos, QueryCondition queryCondition)
    {
        QueryColumnInfo columnInfo = columnInfos[queryCondition.FieldName];
        string fieldValue = "", listFieldValue = "", csharpTypeName = "", listCSharpTypeName = "";

        if (DataQueryOp.Between == queryCondition.Op)
        {
            if (queryCondition.Value == null)
            {
                return null;
            }

            if (queryCondition.Value is IList values)
            {
                if (values.Count != 2)
                {
                    throw new ArgumentException(L.Text["操作符为 {0} 时，value IList 的长度需要为2", DataQueryOp.Between]);
                }

                // A null bound becomes an empty string. Both bounds use the column's own type
                // name.
                fieldValue = values[0]?.ToString() ?? "";
                listFieldValue = values[1]?.ToString() ?? "";
                csharpTypeName = columnInfo.DataType.Name;
                listCSharpTypeName = columnInfo.DataType.Name;
            }
            else
            {
                throw new ArgumentException(L.Text["操作符为 {0} 时，value 值需要为 IList", DataQueryOp.Between]);
            }
        }

        // 默认情况
        else
        {
            // IsNull and IsNotNull carry a null value and keep an empty type name, because nothing
            // is compared.
            if (queryCondition.Op is DataQueryOp.IsNull or DataQueryOp.IsNotNull)
            {
                fieldValue = null;
            }
            else
            {
                fieldValue = queryCondition.Value?.ToString() ?? "";
                // Bool columns also accept "0" and "1", which become "false" and "true". Any other
                // text is passed through unchanged.
                if (columnInfo.DataType == typeof(bool))
                {
                    if (queryCondition.Value?.ToString() == "0")
                    {
                        fieldValue = "false";
                    }
                    if (queryCondition.Value?.ToString() == "1")
                    {
                        fieldValue = "true";
                    }
                }

                // Enum columns are typed as Int32, so their values are compared as numbers.
                csharpTypeName = columnInfo.DataType.IsEnum ? nameof(Int32) : columnInfo.DataType.Name;
            }
        }

        ConditionalType conditionalType;
        switch (queryCondition.Op)
        {
            case DataQueryOp.Equals:
                conditionalType = ConditionalType.Equal;
                break;

            case DataQueryOp.NotEquals:
            case DataQueryOp.NotEqualsOrNull:
                conditionalType = ConditionalType.NoEqual;
                break;

            case DataQueryOp.Like:
                conditionalType = ConditionalType.Like;
                break;

            case DataQueryOp.NotLike:
            case DataQueryOp.NotLikeOrNull:
                conditionalType = ConditionalType.NoLike;
                break;

            case DataQueryOp.LikeLeft:
                conditionalType = ConditionalType.LikeLeft;
                break;

            case DataQueryOp.LikeRight:
                conditionalType = ConditionalType.LikeRight;
                break;

            case DataQueryOp.GreaterThan:
                conditionalType = ConditionalType.GreaterThan;
                break;

            case DataQueryOp.GreaterThanOrEquals:
                conditionalType = ConditionalType.GreaterThanOrEqual;
                break;

            case DataQueryOp.LessThan:
                conditionalType = ConditionalType.LessThan;
                break;

            case DataQueryOp.LessThanOrEquals:
                conditionalType = ConditionalType.LessThanOrEqual;
                break;

            // A collection is joined with commas, so [1, 2, 3] becomes "1,2,3". A string is not an
            // ICollection, so text such as "1,2,3" is passed through as is.
            case DataQueryOp.In:
                conditionalType = ConditionalType.In;
                if (queryCondition.Value is ICollection values)
                {
                    IEnumerable<object> inValues = values.Cast<object>();
                    fieldValue = string.Join(",", inValues);
                }
                else
                {
                    fieldValue = queryCondition.Value?.ToString() ?? "";
                }
                break;

            case DataQueryOp.NotIn:
            case DataQueryOp.NotInOrNull:
                conditionalType = ConditionalType.NotIn;
                // Same comma joining as In, used for NotIn and its OrNull variant.
                if (queryCondition.Value is ICollection notInValues)
                {
                    IEnumerable<object> ninValues = notInValues.Cast<object>();
                    fieldValue = string.Join(",", ninValues);
                }
                else
                {
                    fieldValue = queryCondition.Value?.ToString() ?? "";
                }
                break;

            case DataQueryOp.IsNull:
                conditionalType = ConditionalType.EqualNull;
                break;

            case DataQueryOp.IsNotNull:
                conditionalType = ConditionalType.IsNot;
                break;

            // Only the lower bound (>=) is set here. The upper bound is added after the switch.
            case DataQueryOp.Between:
                conditionalType = ConditionalType.GreaterThanOrEqual;
                break;

            // Any operator not listed here throws.
            default:
                throw new NotImplementedException($"{nameof(BuildConditionalModel)} {nameof(queryCondition.Op)}: {queryCondition.Op} not implemented");
        }

        IConditionalModel conditionalModel = new ConditionalModel
        {
            FieldName = columnInfo.SelectFieldName,
            ConditionalType = conditionalType,
            FieldValue = fieldValue,
            CSharpTypeName = csharpTypeName
        };

        // Between is rewritten as a group of two conditions ANDed together: the lower bound uses
        // the greater-than-or-equal type chosen in the switch and the upper bound uses
        // less-than-or-equal, so both bounds are included. Example: [10, 20] gives ">= 10 AND <= 20".
        if (queryCondition.Op == DataQueryOp.Between)
        {
            List<ConditionalModel> conditionalModels =
                [
                    (ConditionalModel)conditionalModel, 
                    new ConditionalModel
                    {
                        FieldName  =  columnInfo.SelectFieldName,
                        ConditionalType  = ConditionalType.LessThanOrEqual,
                        FieldValue = listFieldValue,
                        CSharpTypeName  = listCSharpTypeName
                    }
                ];

            conditionalModel = new ConditionalTree
            {
                ConditionalList = conditionalModels.Select((item, index) => new KeyValuePair<WhereType, IConditionalModel>(
                     index == 0 ? WhereType.None : WhereType.And, item)).ToList()
            };
        }

        // The "OrNull" variants also match rows where the column is null. For example,
        // NotEqualsOrNull 5 gives (column <> 5 OR column IS NULL).
        if (queryCondition.Op is DataQueryOp.NotEqualsOrNull or DataQueryOp.NotLikeOrNull or DataQueryOp.NotInOrNull)
        {
            List<ConditionalModel> conditionalModels =
                [
                    (ConditionalModel)conditionalModel, 
                    new ConditionalModel
                    {
                        FieldName  =  columnInfo.SelectFieldName,
                        ConditionalType  = ConditionalType.EqualNull,
                        FieldValue = null,
                        CSharpTypeName  = listCSharpTypeName
                    }
                ];

            conditionalModel = new ConditionalTree
            {
                ConditionalList = conditionalModels.Select((item, index) => new KeyValuePair<WhereType, IConditionalModel>(
                     index == 0 ? WhereType.None : WhereType.Or, item)).ToList()
            };
        }

        return conditionalModel;
    }

    /// <summary>
    /// Unknown field names throw. Sort order is Asc only for QuerySortType.Asc and Desc for any
    /// other value. The columns used are joined through FillJoin.
    /// </summary>
    public static ISugarQueryable<object> OrderBy(this ISugarQueryable<object> query,
        IDictionary<string, QueryColumnInfo> columnInfos, IList<QueryOrderBy> orderBys)
    {
        List<QueryColumnInfo> usedColumnInfos = [];
        List<OrderByModel> orderByModels = [];

        foreach (var orderBy in orderBys)
        {
            if (!columnInfos.ContainsKey(orderBy.FieldName))
            {
                throw Oops.Bah(L.Text["排序字段: {0} 在查询源中不存在", orderBy.FieldName]);
            }

            var columnInfo = columnInfos[orderBy.FieldName];

            usedColumnInfos.Add(columnInfo);

            orderByModels.Add(new OrderByModel
            {
                FieldName = columnInfo.SelectFieldName,
                OrderByType = orderBy.Sort == QuerySortType.Asc ? OrderByType.Asc : OrderByType.Desc
            });
        }

        query.OrderBy(orderByModels);

        FillJoin(query, usedColumnInfos);

        return query;
    }

    /// <summary>
    /// Wraps a single sort entry in a list and calls the list overload.
    /// </summary>
    public static ISugarQueryable<object> OrderBy(this ISugarQueryable<object> query,
        IDictionary<string, QueryColumnInfo> columnInfos, QueryOrderBy orderBy)
    {
        return OrderBy(query, columnInfos, [orderBy]);
    }

    /// <summary>
    /// Leaves the query unchanged when no sort field is given. Order is descending only when it
    /// matches input.DescStr; any other value sorts ascending.
    /// </summary>
    public static ISugarQueryable<object> OrderBuilder(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos,
        Admin.NET.Core.BasePageInput input)
    {
        if (string.IsNullOrWhiteSpace(input.Field))
            return query;
        else
        {
            var queryOrderByInput = new QueryOrderBy(input.Field, input.Order == input.DescStr ? QuerySortType.Desc : QuerySortType.Asc);
            return query.OrderBy(columnInfos, [queryOrderByInput]);
        }
    }

    /// <summary>
    /// Same logic as the BasePageInput overload, for CustomPageInput.
    /// </summary>
    public static ISugarQueryable<object> OrderBuilder(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos,
       CustomPageInput input)
    {
        if (string.IsNullOrWhiteSpace(input.Field))
            return query;
        else
        {
            var queryOrderByInput = new QueryOrderBy(input.Field, input.Order == input.DescStr ? QuerySortType.Desc : QuerySortType.Asc);
            return query.OrderBy(columnInfos, [queryOrderByInput]);
        }
    }

    /// <summary>
    /// 添加租户过滤条件
    /// </summary>
    public static ISugarQueryable<object> AddTenantFilter(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // 不是租户
        if (!long.TryParse(App.User?.FindFirst("TenantId")?.Value, out long tenantId))
        {
            // Users without a numeric TenantId claim, including anonymous requests, get no tenant
            // filter.
            return query;
        }

        // 没有租户字段
        var tenantCol = "TenantId";
        // Sources without a TenantId column are left unfiltered.
        if (!columnInfos.TryGetValue(tenantCol, out QueryColumnInfo columnInfo))
        {
            return query;
        }

        // Going through Where also joins the table that holds the tenant column. The filter is
        // added as its own condition tree, separate from the caller's filters.
        query.Where(columnInfos, [new QueryCondition { FieldName = tenantCol, Op = DataQueryOp.Equals, Value = tenantId }]);

        return query;
    }

    /// <summary>
    /// 排序表信息
    /// </summary>
    /// <param name="tableInfos"></param>
    /// <returns></returns>
    private static List<QueryTableInfo> SortTableInfo(IList<QueryTableInfo> tableInfos)
    {
        // Sorts by dependency count first, then by alias, so the join order is the same for the
        // same input.
        List<QueryTableInfo> sortTableInfo = tableInfos.OrderBy(u => u.DependencyTableInfos.Count())
                                                       .ThenBy(u => u.AsName)
                                                       .ToList();
        return sortTableInfo;
    }

    public static Admin.NET.Core.SqlSugarPagedList<Dictionary<string, object>> ToPagedList(this ISugarQueryable<object> query, int pageIndex, int pageSize)
    {
        int totalCount = 0;
        // ToPageList sets totalCount through the ref parameter.
        var items = query.ToPageList(pageIndex, pageSize, ref totalCount);

        return CreateSqlSugarPagedList(items, totalCount, pageIndex, pageSize);
    }

    public static async Task<Admin.NET.Core.SqlSugarPagedList<Dictionary<string, object>>> ToPagedListAsync(this ISugarQueryable<object> query, int pageIndex, int pageSize)
    {
        // RefAsync carries the total count out of the async call, because an async method cannot
        // take a ref parameter.
        RefAsync<int> total = 0;
        var items = await query.ToPageListAsync(pageIndex, pageSize, total);

        return CreateSqlSugarPagedList(items, total, pageIndex, pageSize);
    }

    public static Admin.NET.Core.SqlSugarPagedList<Dictionary<string, object>> ToPagedListDataMask(this ISugarQueryable<object> query, int pageIndex, int pageSize)
    {
        int totalCount = 0;
        var items = query.ToPageList(pageIndex, pageSize, ref totalCount);

        // Each row is passed to MaskSensitiveData before it is copied into the result.
        items.ForEach(u => u.MaskSensitiveData());

        return CreateSqlSugarPagedList(items, totalCount, pageIndex, pageSize);
    }

    public static async Task<Admin.NET.Core.SqlSugarPagedList<Dictionary<string, object>>> ToPagedListDataMaskAsync(this ISugarQueryable<object> query, int pageIndex, int pageSize)
    {
        RefAsync<int> total = 0;

        var items = await query.ToPageListAsync(pageIndex, pageSize, total);

        items.ForEach(u => u.MaskSensitiveData());

        return CreateSqlSugarPagedList(items, total, pageIndex, pageSize);
    }

    /// <summary>
    /// Each row must be castable to IDictionary&lt;string, object&gt;, otherwise the cast throws.
    /// Keys are matched case-insensitively, so two keys that differ only in case make ToDictionary
    /// throw.
    /// </summary>
    private static Admin.NET.Core.SqlSugarPagedList<Dictionary<string, object>> CreateSqlSugarPagedList(List<object> items, int total, int pageIndex, int pageSize)
    {
        var dicItems = items.Select(item => ((IDictionary<string, object>)item)
                            .ToDictionary(
                                property => property.Key,
                                property => property.Value,
                                StringComparer.OrdinalIgnoreCase
                ))
        .ToList();

        // Page count rounds up. For example, 45 rows at 20 per page gives 2.25, which becomes 3. A
        // page size of zero or less gives 0.
        int totalPages = pageSize > 0 ? (int)Math.Ceiling((double)total / pageSize) : 0;

        return new Admin.NET.Core.SqlSugarPagedList<Dictionary<string, object>>()
        {
            Page = pageIndex,
            PageSize = pageSize,
            Items = dicItems,
            Total = total,
            TotalPages = totalPages,
            HasNextPage = pageIndex < totalPages,
            HasPrevPage = pageIndex - 1 > 0,
        };
    }

    /// <summary>
    /// Uses reflection to clear the non-public static "state" field of
    /// CallContextAsync&lt;SqlSugarClient&gt; through its Clear method. If the field or the method
    /// is not found, the lookup returns null and the next call throws.
    /// </summary>
    public static void ResetContext()
    {
        var softServiceType = typeof(CallContextAsync<>).MakeGenericType(typeof(SqlSugarClient));
        var field = softServiceType.GetField("state", BindingFlags.Static | BindingFlags.NonPublic);
        object Cache = field.GetValue(null);
        MethodInfo removeMethodInfo = field.FieldType.GetMethod("Clear");
        removeMethodInfo.Invoke(Cache, null);
    }
}

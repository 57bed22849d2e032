using System.Linq.Expressions;

namespace Lanvirex.Application;

/// <summary>
/// 仓库、库区、货主权限过滤: limits queries to the warehouses, areas and owners that the roles of
/// the signed-in user are granted (StkRoleWhAreaService, StkRoleOwnerService). A user with no grant
/// of a kind sees none of it; a row without the field's value (e.g. the source area of an in-stock line)
/// is not limited by it; the super admin sees everything.
/// </summary>
public static class StkSqlSugarExtension
{
    private static int _parameterNo;

    public static void AddWarehouseFilter(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos, IServiceProvider serviceProvider, string fieldName = "WarehouseId")
    {
        AddFilter(query, columnInfos, fieldName, serviceProvider, sp => App.GetService<StkRoleWhAreaService>(sp).GetUserWarehouseIds());
    }

    public static void AddWhAreaFilter(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos, IServiceProvider serviceProvider, string fieldName = "WhAreaId")
    {
        AddFilter(query, columnInfos, fieldName, serviceProvider, sp => App.GetService<StkRoleWhAreaService>(sp).GetUserWhAreaIds());
    }

    public static void AddOwnerFilter(this ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos, IServiceProvider serviceProvider, string fieldName = "OwnerId")
    {
        AddFilter(query, columnInfos, fieldName, serviceProvider, sp => App.GetService<StkRoleOwnerService>(sp).GetUserOwnerIds());
    }

    public static ISqlSugarClient AddWarehouseFilter<T>(this ISqlSugarClient context, IServiceProvider serviceProvider, Expression<Func<T, object>> field)
    {
        return AddFilter(context, field, serviceProvider, sp => App.GetService<StkRoleWhAreaService>(sp).GetUserWarehouseIds());
    }

    public static ISqlSugarClient AddWhAreaFilter<T>(this ISqlSugarClient context, IServiceProvider serviceProvider, Expression<Func<T, object>> field)
    {
        return AddFilter(context, field, serviceProvider, sp => App.GetService<StkRoleWhAreaService>(sp).GetUserWhAreaIds());
    }

    public static ISqlSugarClient AddOwnerFilter<T>(this ISqlSugarClient context, IServiceProvider serviceProvider, Expression<Func<T, object>> field)
    {
        return AddFilter(context, field, serviceProvider, sp => App.GetService<StkRoleOwnerService>(sp).GetUserOwnerIds());
    }

    private static bool IsSuperAdmin(IServiceProvider serviceProvider) => App.GetService<UserManager>(serviceProvider).SuperAdmin;

    /// <summary>The field is limited to the granted ids in the SQL of a custom (column-info) query; a field the query lacks is left alone.</summary>
    private static void AddFilter(ISugarQueryable<object> query, IDictionary<string, QueryColumnInfo> columnInfos, string fieldName, IServiceProvider serviceProvider, Func<IServiceProvider, List<long>> getIds)
    {
        if (IsSuperAdmin(serviceProvider) || !columnInfos.TryGetValue(fieldName, out var column))
            return;
        var ids = getIds(serviceProvider).Distinct().ToList();
        var names = ids.Select(_ => $"@stkRight{Interlocked.Increment(ref _parameterNo)}").ToList();
        // the field's table (e.g. the entries) is joined even when no selected column needs it
        query.FillJoin([column]);
        query.Where($"({column.SelectFieldName} IS NULL OR {column.SelectFieldName} IN ({string.Join(",", names)}))", names.Select((n, i) => new SugarParameter(n, ids[i])).ToList());
    }

    /// <summary>A table filter on T for the rest of the request's queries on this client.</summary>
    private static ISqlSugarClient AddFilter<T>(ISqlSugarClient context, Expression<Func<T, object>> field, IServiceProvider serviceProvider, Func<IServiceProvider, List<long>> getIds)
    {
        if (IsSuperAdmin(serviceProvider))
            return context;
        var ids = getIds(serviceProvider).Select(u => (long?)u).Distinct().ToList();
        var body = field.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : field.Body;
        var value = Expression.Convert(body, typeof(long?));
        var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), [typeof(long?)], Expression.Constant(ids), value);
        var unset = Expression.Equal(value, Expression.Constant(null, typeof(long?)));
        context.QueryFilter.AddTableFilter(Expression.Lambda<Func<T, bool>>(Expression.OrElse(unset, contains), field.Parameters));
        return context;
    }
}

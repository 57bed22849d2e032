// Stand-in for SqlSugar: queries of an entity type known only at run time (QueryMethodInfo) and Expressionable.
using System.Linq.Expressions;

namespace SqlSugar;

public static class StaticConfig
{
    public static Type DynamicExpressionParserType { get; set; }
}

/// <summary>Alias/type pairs for joins written as strings.</summary>
public class DynamicParameters
{
    internal readonly List<(string Name, Type Type)> Items = new();
    public static DynamicParameters Create(string parameterName, Type parameterType, string parameterName2, Type parameterType2) =>
        new() { Items = { (parameterName, parameterType), (parameterName2, parameterType2) } };
    public static DynamicParameters Create(string parameterName, Type parameterType) => new() { Items = { (parameterName, parameterType) } };
}

/// <summary>A query on a run-time entity type; joins written as strings turn it into SQL.</summary>
public class QueryMethodInfo
{
    internal Query<object> Q;
    internal QueryMethodInfo(Query<object> q) { Q = q; }
    public QueryMethodInfo AddJoinInfo(Type joinEntityType, DynamicParameters parameters, FormattableString expression, JoinType type = JoinType.Left)
    {
        var alias = parameters.Items.FirstOrDefault(i => i.Type == joinEntityType).Name;
        // The interpolated text becomes SQL by swapping C# operators for SQL ones as plain text,
        // whereas SqlSugar parses it with the dynamic expression parser set in
        // StaticConfig.DynamicExpressionParserType.
        var on = expression.ToString().Replace("==", "=").Replace("&&", " AND ").Replace("||", " OR ").Replace("!=", "<>");
        Q.AddJoinInfo(joinEntityType, alias, on, type);
        return this;
    }
    public QueryMethodInfo AddJoinInfo(Type joinEntityType, string shortName, string joinWhere, JoinType type = JoinType.Left) { Q.AddJoinInfo(joinEntityType, shortName, joinWhere, type); return this; }
    public QueryMethodInfo Where(string whereSql, object parameters = null) { Q.Where(whereSql, parameters); return this; }
    public QueryMethodInfo OrderBy(string orderBySql) { Q.OrderBy(orderBySql); return this; }
    public QueryMethodInfo Select(string selectSql, Type resultType) => new((Query<object>)Q.Select(selectSql, resultType));
    public QueryMethodInfo Select(string selectSql) => new((Query<object>)Q.Select(selectSql, typeof(object)));
    public object First() => Q.First();
    /// <summary>
    /// The async forms here run the query synchronously and return an already completed task.
    /// </summary>
    public Task<object> FirstAsync() => Task.FromResult(First());
    public object ToList() => Q.ToList();
    public Task<object> ToListAsync() => Task.FromResult(ToList());
    public object ToPageList(int pageNumber, int pageSize) => Q.ToPageList(pageNumber, pageSize);
    public object ToPageList(int pageNumber, int pageSize, ref int count) => Q.ToPageList(pageNumber, pageSize, ref count);
    public async Task<object> ToPageListAsync(int pageNumber, int pageSize, RefAsync<int> count) => await Q.ToPageListAsync(pageNumber, pageSize, count);
    public int Count() => Q.Count();
    public bool Any() => Q.Any();
}

/// <summary>Builds one condition from several, joined with AND/OR.</summary>
public class Expressionable<T> where T : class, new()
{
    Expression<Func<T, bool>> exp;
    Expressionable<T> Join(Expression<Func<T, bool>> e, bool and)
    {
        if (exp == null) { exp = e; return this; }
        var body = new Swap(e.Parameters[0], exp.Parameters[0]).Visit(e.Body);
        exp = Expression.Lambda<Func<T, bool>>(and ? Expression.AndAlso(exp.Body, body) : Expression.OrElse(exp.Body, body), exp.Parameters);
        return this;
    }
    public Expressionable<T> And(Expression<Func<T, bool>> exp) => Join(exp, true);
    public Expressionable<T> AndIF(bool isAnd, Expression<Func<T, bool>> exp) => isAnd ? Join(exp, true) : this;
    public Expressionable<T> Or(Expression<Func<T, bool>> exp) => Join(exp, false);
    public Expressionable<T> OrIF(bool isOr, Expression<Func<T, bool>> exp) => isOr ? Join(exp, false) : this;
    public Expression<Func<T, bool>> ToExpression() => exp ?? (x => true);
    sealed class Swap(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
    {
        protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
    }
}

public static class Expressionable
{
    public static Expressionable<T> Create<T>() where T : class, new() => new();
}

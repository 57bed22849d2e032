// Stand-in for SqlSugar: the multi-table queries ISugarQueryable<T, T2, ..> (generated for 2..11 tables); each is a view on the shared engine state.
using System.Linq.Expressions;

namespace SqlSugar;

public interface ISugarQueryable<T, T2> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2> GroupBy(string groupFields);
    new ISugarQueryable<T, T2> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2> Distinct();
    new ISugarQueryable<T, T2> Take(int num);
    new ISugarQueryable<T, T2> Skip(int index);
    new ISugarQueryable<T, T2> With(string withString);
    new ISugarQueryable<T, T2> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2> ClearFilter();
    new ISugarQueryable<T, T2> AS(string tableName);
    new ISugarQueryable<T, T2> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2> Clone();
    new ISugarQueryable<T, T2> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    bool Any(Expression<Func<T, T2, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, bool>> expression);
    int Count(Expression<Func<T, T2, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<T, T2, T3> InnerJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<T, T2, T3> LeftJoin<T3>(ISugarQueryable<T3> joinQueryable, Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<T, T2, T3> InnerJoin<T3>(ISugarQueryable<T3> joinQueryable, Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<T, T2, T3> LeftJoinIF<T3>(bool isJoin, Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<T, T2, T3> InnerJoinIF<T3>(bool isJoin, Expression<Func<T, T2, T3, bool>> joinExpression);
}

public class Query<T, T2> : Query<T>, ISugarQueryable<T, T2>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2>(s);
    public new ISugarQueryable<T, T2> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2> Clone() => (ISugarQueryable<T, T2>)New(S.Clone());
    public new ISugarQueryable<T, T2> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// In this stub AnyAsync and the other Async methods here call the synchronous method first and
    /// wrap its result in an already completed Task. The query therefore runs on the calling thread
    /// before the call returns, and any exception is thrown straight from the call instead of
    /// coming back in a faulted Task. SqlSugar's own async methods run the database call
    /// asynchronously.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    /// <summary>
    /// As with AnyAsync, the sum is computed synchronously before the Task is created. Any failure
    /// escapes the call directly rather than through the returned Task, unlike SqlSugar's
    /// asynchronous SumAsync.
    /// </summary>
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3> LeftJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression) { JoinCore(typeof(T3), JoinType.Left, joinExpression); return new Query<T, T2, T3>(S); }
    public ISugarQueryable<T, T2, T3> InnerJoin<T3>(Expression<Func<T, T2, T3, bool>> joinExpression) { JoinCore(typeof(T3), JoinType.Inner, joinExpression); return new Query<T, T2, T3>(S); }
    public ISugarQueryable<T, T2, T3> LeftJoin<T3>(ISugarQueryable<T3> joinQueryable, Expression<Func<T, T2, T3, bool>> joinExpression) { JoinCore(typeof(T3), JoinType.Left, joinExpression, ((Query<T3>)joinQueryable).S.Run); return new Query<T, T2, T3>(S); }
    public ISugarQueryable<T, T2, T3> InnerJoin<T3>(ISugarQueryable<T3> joinQueryable, Expression<Func<T, T2, T3, bool>> joinExpression) { JoinCore(typeof(T3), JoinType.Inner, joinExpression, ((Query<T3>)joinQueryable).S.Run); return new Query<T, T2, T3>(S); }
    public ISugarQueryable<T, T2, T3> LeftJoinIF<T3>(bool isJoin, Expression<Func<T, T2, T3, bool>> joinExpression) { JoinCore(typeof(T3), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3>(S); }
    public ISugarQueryable<T, T2, T3> InnerJoinIF<T3>(bool isJoin, Expression<Func<T, T2, T3, bool>> joinExpression) { JoinCore(typeof(T3), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3>(S); }
}

public interface ISugarQueryable<T, T2, T3> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3> Distinct();
    new ISugarQueryable<T, T2, T3> Take(int num);
    new ISugarQueryable<T, T2, T3> Skip(int index);
    new ISugarQueryable<T, T2, T3> With(string withString);
    new ISugarQueryable<T, T2, T3> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3> ClearFilter();
    new ISugarQueryable<T, T2, T3> AS(string tableName);
    new ISugarQueryable<T, T2, T3> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3> Clone();
    new ISugarQueryable<T, T2, T3> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, bool>> expression);
    int Count(Expression<Func<T, T2, T3, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4> LeftJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> InnerJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> LeftJoin<T4>(ISugarQueryable<T4> joinQueryable, Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> InnerJoin<T4>(ISugarQueryable<T4> joinQueryable, Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> LeftJoinIF<T4>(bool isJoin, Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> InnerJoinIF<T4>(bool isJoin, Expression<Func<T, T2, T3, T4, bool>> joinExpression);
}

public class Query<T, T2, T3> : Query<T>, ISugarQueryable<T, T2, T3>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3>(s);
    public new ISugarQueryable<T, T2, T3> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3> Clone() => (ISugarQueryable<T, T2, T3>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4> LeftJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression) { JoinCore(typeof(T4), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4>(S); }
    public ISugarQueryable<T, T2, T3, T4> InnerJoin<T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression) { JoinCore(typeof(T4), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4>(S); }
    public ISugarQueryable<T, T2, T3, T4> LeftJoin<T4>(ISugarQueryable<T4> joinQueryable, Expression<Func<T, T2, T3, T4, bool>> joinExpression) { JoinCore(typeof(T4), JoinType.Left, joinExpression, ((Query<T4>)joinQueryable).S.Run); return new Query<T, T2, T3, T4>(S); }
    public ISugarQueryable<T, T2, T3, T4> InnerJoin<T4>(ISugarQueryable<T4> joinQueryable, Expression<Func<T, T2, T3, T4, bool>> joinExpression) { JoinCore(typeof(T4), JoinType.Inner, joinExpression, ((Query<T4>)joinQueryable).S.Run); return new Query<T, T2, T3, T4>(S); }
    public ISugarQueryable<T, T2, T3, T4> LeftJoinIF<T4>(bool isJoin, Expression<Func<T, T2, T3, T4, bool>> joinExpression) { JoinCore(typeof(T4), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4>(S); }
    public ISugarQueryable<T, T2, T3, T4> InnerJoinIF<T4>(bool isJoin, Expression<Func<T, T2, T3, T4, bool>> joinExpression) { JoinCore(typeof(T4), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4> Distinct();
    new ISugarQueryable<T, T2, T3, T4> Take(int num);
    new ISugarQueryable<T, T2, T3, T4> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4> With(string withString);
    new ISugarQueryable<T, T2, T3, T4> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4> Clone();
    new ISugarQueryable<T, T2, T3, T4> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> LeftJoin<T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> InnerJoin<T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> LeftJoin<T5>(ISugarQueryable<T5> joinQueryable, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> InnerJoin<T5>(ISugarQueryable<T5> joinQueryable, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> LeftJoinIF<T5>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> InnerJoinIF<T5>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
}

public class Query<T, T2, T3, T4> : Query<T>, ISugarQueryable<T, T2, T3, T4>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4>(s);
    public new ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Clone() => (ISugarQueryable<T, T2, T3, T4>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5> LeftJoin<T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { JoinCore(typeof(T5), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5> InnerJoin<T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { JoinCore(typeof(T5), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5> LeftJoin<T5>(ISugarQueryable<T5> joinQueryable, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { JoinCore(typeof(T5), JoinType.Left, joinExpression, ((Query<T5>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5> InnerJoin<T5>(ISugarQueryable<T5> joinQueryable, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { JoinCore(typeof(T5), JoinType.Inner, joinExpression, ((Query<T5>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5> LeftJoinIF<T5>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { JoinCore(typeof(T5), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5> InnerJoinIF<T5>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) { JoinCore(typeof(T5), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> LeftJoin<T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoin<T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> LeftJoin<T6>(ISugarQueryable<T6> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoin<T6>(ISugarQueryable<T6> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> LeftJoinIF<T6>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoinIF<T6>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
}

public class Query<T, T2, T3, T4, T5> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Clone() => (ISugarQueryable<T, T2, T3, T4, T5>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5, T6> LeftJoin<T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { JoinCore(typeof(T6), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5, T6>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoin<T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { JoinCore(typeof(T6), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5, T6>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> LeftJoin<T6>(ISugarQueryable<T6> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { JoinCore(typeof(T6), JoinType.Left, joinExpression, ((Query<T6>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoin<T6>(ISugarQueryable<T6> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { JoinCore(typeof(T6), JoinType.Inner, joinExpression, ((Query<T6>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> LeftJoinIF<T6>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { JoinCore(typeof(T6), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> InnerJoinIF<T6>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) { JoinCore(typeof(T6), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5, T6> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5, T6> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5, T6> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> LeftJoin<T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> InnerJoin<T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> LeftJoin<T7>(ISugarQueryable<T7> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> InnerJoin<T7>(ISugarQueryable<T7> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> LeftJoinIF<T7>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> InnerJoinIF<T7>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
}

public class Query<T, T2, T3, T4, T5, T6> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5, T6>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5, T6>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Clone() => (ISugarQueryable<T, T2, T3, T4, T5, T6>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> LeftJoin<T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) { JoinCore(typeof(T7), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> InnerJoin<T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) { JoinCore(typeof(T7), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> LeftJoin<T7>(ISugarQueryable<T7> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) { JoinCore(typeof(T7), JoinType.Left, joinExpression, ((Query<T7>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> InnerJoin<T7>(ISugarQueryable<T7> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) { JoinCore(typeof(T7), JoinType.Inner, joinExpression, ((Query<T7>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> LeftJoinIF<T7>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) { JoinCore(typeof(T7), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> InnerJoinIF<T7>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) { JoinCore(typeof(T7), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5, T6, T7> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> LeftJoin<T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> InnerJoin<T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> LeftJoin<T8>(ISugarQueryable<T8> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> InnerJoin<T8>(ISugarQueryable<T8> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> LeftJoinIF<T8>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> InnerJoinIF<T8>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
}

public class Query<T, T2, T3, T4, T5, T6, T7> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5, T6, T7>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5, T6, T7>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Clone() => (ISugarQueryable<T, T2, T3, T4, T5, T6, T7>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> LeftJoin<T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) { JoinCore(typeof(T8), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> InnerJoin<T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) { JoinCore(typeof(T8), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> LeftJoin<T8>(ISugarQueryable<T8> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) { JoinCore(typeof(T8), JoinType.Left, joinExpression, ((Query<T8>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> InnerJoin<T8>(ISugarQueryable<T8> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) { JoinCore(typeof(T8), JoinType.Inner, joinExpression, ((Query<T8>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> LeftJoinIF<T8>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) { JoinCore(typeof(T8), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> InnerJoinIF<T8>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) { JoinCore(typeof(T8), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> LeftJoin<T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> InnerJoin<T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> LeftJoin<T9>(ISugarQueryable<T9> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> InnerJoin<T9>(ISugarQueryable<T9> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> LeftJoinIF<T9>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> InnerJoinIF<T9>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
}

public class Query<T, T2, T3, T4, T5, T6, T7, T8> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5, T6, T7, T8>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Clone() => (ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> LeftJoin<T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) { JoinCore(typeof(T9), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> InnerJoin<T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) { JoinCore(typeof(T9), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> LeftJoin<T9>(ISugarQueryable<T9> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) { JoinCore(typeof(T9), JoinType.Left, joinExpression, ((Query<T9>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> InnerJoin<T9>(ISugarQueryable<T9> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) { JoinCore(typeof(T9), JoinType.Inner, joinExpression, ((Query<T9>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> LeftJoinIF<T9>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) { JoinCore(typeof(T9), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> InnerJoinIF<T9>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) { JoinCore(typeof(T9), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> LeftJoin<T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> InnerJoin<T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> LeftJoin<T10>(ISugarQueryable<T10> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> InnerJoin<T10>(ISugarQueryable<T10> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> LeftJoinIF<T10>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> InnerJoinIF<T10>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
}

public class Query<T, T2, T3, T4, T5, T6, T7, T8, T9> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Clone() => (ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> LeftJoin<T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) { JoinCore(typeof(T10), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> InnerJoin<T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) { JoinCore(typeof(T10), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> LeftJoin<T10>(ISugarQueryable<T10> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) { JoinCore(typeof(T10), JoinType.Left, joinExpression, ((Query<T10>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> InnerJoin<T10>(ISugarQueryable<T10> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) { JoinCore(typeof(T10), JoinType.Inner, joinExpression, ((Query<T10>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> LeftJoinIF<T10>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) { JoinCore(typeof(T10), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> InnerJoinIF<T10>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) { JoinCore(typeof(T10), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> LeftJoin<T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> InnerJoin<T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> LeftJoin<T11>(ISugarQueryable<T11> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> InnerJoin<T11>(ISugarQueryable<T11> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> LeftJoinIF<T11>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> InnerJoinIF<T11>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
}

public class Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Clone() => (ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => Task.FromResult(Min(expression));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> LeftJoin<T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) { JoinCore(typeof(T11), JoinType.Left, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> InnerJoin<T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) { JoinCore(typeof(T11), JoinType.Inner, joinExpression); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> LeftJoin<T11>(ISugarQueryable<T11> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) { JoinCore(typeof(T11), JoinType.Left, joinExpression, ((Query<T11>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> InnerJoin<T11>(ISugarQueryable<T11> joinQueryable, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) { JoinCore(typeof(T11), JoinType.Inner, joinExpression, ((Query<T11>)joinQueryable).S.Run); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> LeftJoinIF<T11>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) { JoinCore(typeof(T11), JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(S); }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> InnerJoinIF<T11>(bool isJoin, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) { JoinCore(typeof(T11), isJoin ? JoinType.Inner : JoinType.Left, isJoin ? joinExpression : null, isJoin ? null : _ => new List<object>()); return new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(S); }
}

public interface ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : ISugarQueryable<T>
{
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, string whereString, object parameters = null);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(List<IConditionalModel> conditionalModels);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderByIF(bool isOrderBy, string orderByFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderByDescending(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, object>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(string groupFields);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Having(Expression<Func<T, bool>> expression);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Distinct();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Take(int num);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Skip(int index);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> With(string withString);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Filter(string FilterName, bool isDisabledGobalFilter = false);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> ClearFilter();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> AS(string tableName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> AS(string tableName, string shortName);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> IncludesAllFirstLayer(params string[] ignoreProperyNameList);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Clone();
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1);
    new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, object>> expression, OrderByType type = OrderByType.Asc);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, object>> expression);
    ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
    bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression);
    Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression);
    int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression);
    Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression);
    TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
    Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
    TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
    Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
    TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
    Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression);
}

public class Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : Query<T>, ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
{
    internal Query(QState s) : base(s) { }
    internal override Query<T> New(QState s) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(s);
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, bool>> expression) { base.Where(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { base.WhereIF(isWhere, expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(string whereString, object parameters = null) { base.Where(whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, string whereString, object parameters = null) { base.WhereIF(isWhere, whereString, parameters); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(List<IConditionalModel> conditionalModels) { base.Where(conditionalModels); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderBy(expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(string orderByFields) { base.OrderBy(orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderByIF(bool isOrderBy, string orderByFields) { base.OrderByIF(isOrderBy, orderByFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { base.OrderByIF(isOrderBy, expression, type); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderByDescending(Expression<Func<T, object>> expression) { base.OrderByDescending(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, object>> expression) { base.GroupBy(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(string groupFields) { base.GroupBy(groupFields); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Having(Expression<Func<T, bool>> expression) { base.Having(expression); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Distinct() { base.Distinct(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Take(int num) { base.Take(num); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Skip(int index) { base.Skip(index); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> With(string withString) { base.With(withString); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Filter(string FilterName, bool isDisabledGobalFilter = false) { base.Filter(FilterName, isDisabledGobalFilter); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> ClearFilter() { base.ClearFilter(); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> AS(string tableName) { base.AS(tableName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> AS(string tableName, string shortName) { base.AS(tableName, shortName); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) { base.SplitTable(getTableNamesFunc); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> IncludesAllFirstLayer(params string[] ignoreProperyNameList) { base.IncludesAllFirstLayer(ignoreProperyNameList); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Clone() => (ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>)New(S.Clone());
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) { Inc(include1); return this; }
    public new ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) { Inc(include1); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Where(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression) { WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> WhereIF(bool isWhere, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression) { if (isWhere) WhereAny(expression); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> OrderBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, object>> expression, OrderByType type = OrderByType.Asc) { Order(expression, type); return this; }
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GroupBy(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, object>> expression) { Group(expression); return this; }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => SelectAny<TResult>(expression);
    public bool Any(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression) => Clone().Where(expression).Any();
    /// <summary>
    /// As in the two-table query, each Async method here evaluates synchronously and returns a
    /// completed Task, unlike SqlSugar's asynchronous database calls.
    /// </summary>
    public Task<bool> AnyAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression) => Task.FromResult(Any(expression));
    public int Count(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression) => Clone().Where(expression).Count();
    public Task<int> CountAsync(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> expression) => Task.FromResult(Count(expression));
    public TResult Sum<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateSum", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMax", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => ((Query<TResult>)SelectAny<TResult>(expression)).Aggregate<TResult>("AggregateMin", (Expression<Func<TResult, TResult>>)(x => x));
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>> expression) => Task.FromResult(Min(expression));
}

public partial interface ISqlSugarClient
{
    ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, bool>> joinExpression);
    ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, JoinQueryInfos>> joinExpression);
    ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression);
}

public abstract partial class SugarContext
{
    public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, JoinQueryInfos>> joinExpression) => new Query<T, T2>(OldJoin(joinExpression, typeof(T), typeof(T2)));
    public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, bool>> joinExpression) => new Query<T, T2>(OldJoin(joinExpression, typeof(T), typeof(T2)));
    public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3)));
    public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, bool>> joinExpression) => new Query<T, T2, T3>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3)));
    public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4)));
    public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression) => new Query<T, T2, T3, T4>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4)));
    public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5)));
    public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) => new Query<T, T2, T3, T4, T5>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5, T6>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) => new Query<T, T2, T3, T4, T5, T6>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, JoinQueryInfos>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11)));
    public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) => new Query<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(OldJoin(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11)));
}

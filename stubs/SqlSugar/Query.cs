// Stand-in for SqlSugar: the query of one table (ISugarQueryable<T>) over the in-memory engine (Engine.cs).
using System.Data;
using System.Linq.Expressions;
using Newtonsoft.Json;

namespace SqlSugar;

public partial class Query<T> : ISugarQueryable<T>
{
    internal QState S;
    internal Query(QState s) { S = s; }
    /// <summary>
    /// The setter ignores the value, so the query always runs on the client it was created with;
    /// SqlSugar's Context property can be set to another client.
    /// </summary>
    public ISqlSugarClient Context { get => S.Db; set { } }
    public QueryBuilder QueryBuilder { get => S.QB; set => S.QB = value; }

    internal virtual Query<T> New(QState s) => new(s);
    internal Query<T> Add(Action<QState> a) { a(S); return this; }
    internal Fn F(LambdaExpression e) => new(e);
    static int Page(int pageIndex) => pageIndex < 1 ? 1 : pageIndex;

    // ---- clauses ----
    public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) => Add(s => s.Wheres.Add(F(expression)));
    internal Query<T> WhereAny(LambdaExpression e) => Add(s => s.Wheres.Add(F(e)));
    public ISugarQueryable<T> Where(string whereString, object parameters = null)
    {
        var pars = SqlSugarProvider.Params(parameters);
        if (S.Sql != null) { S.Sql.Wheres.Add(whereString); S.Sql.Pars.AddRange(pars); }
        else if (S.Source == null && S.Joins.Count > 0)
        {
            // the aliases of a joined query are the names of its join lambdas' parameters
            var names = S.Joins.LastOrDefault(j => j.On?.Expr != null)?.On.Expr.Parameters.Select(p => p.Name).ToArray() ?? Array.Empty<string>();
            if (S.Alias != null && names.Length > 0) names[0] = S.Alias;
            S.Wheres.Add(SqlRowFilter.Make(whereString, pars, names));
        }
        else if (S.Source != null) throw new NotSupportedException("A SQL condition needs a table query");
        else S.RootSql.Add((whereString, pars));
        return this;
    }
    public ISugarQueryable<T> Where(List<IConditionalModel> conditionalModels) => Where(conditionalModels, false);
    public ISugarQueryable<T> Where(List<IConditionalModel> conditionalModels, bool isWrap)
    {
        if (conditionalModels == null || conditionalModels.Count == 0) return this;
        if (S.Sql != null) { var w = Cond.Sql(conditionalModels, S.Sql.Pars); if (w != "") S.Sql.Wheres.Add(w); return this; }
        var p = Cond.Predicate(conditionalModels, S.Types);
        return Add(s => s.Wheres.Add(new Fn((r, g) => p(r))));
    }
    public ISugarQueryable<T> Where(IFuncModel funcModel) => Where(Cond.Func(funcModel));
    public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
    public ISugarQueryable<T> WhereIF(bool isWhere, string whereString, object parameters = null) => isWhere ? Where(whereString, parameters) : this;
    public ISugarQueryable<T> WhereClass<ClassType>(ClassType whereClass, bool ignoreDefaultValue = false) where ClassType : class, new()
    {
        var d = EntityMaintenance.Get(typeof(ClassType)).Columns.Select(c => (c.PropertyName, V: c.GetValue(whereClass)))
            .Where(x => x.V != null && !(ignoreDefaultValue && x.V.Equals(DbValue.To(null, x.V.GetType())))).ToDictionary(x => x.PropertyName, x => x.V);
        return WhereColumns(d);
    }
    public ISugarQueryable<T> WhereColumns(Dictionary<string, object> columns) => WhereColumns(new List<Dictionary<string, object>> { columns });
    public ISugarQueryable<T> WhereColumns(List<Dictionary<string, object>> columns)
    {
        var types = S.Types;
        return Add(s => s.Wheres.Add(new Fn((r, g) => columns.Any(d => d.All(kv => Sorting.Compare(Members.Get(r[Members.Slot(types, kv.Key)], kv.Key), kv.Value) == 0)))));
    }
    public ISugarQueryable<T> In(params object[] pkValues)
    {
        if (pkValues.Length == 1 && pkValues[0] is System.Collections.IEnumerable e && pkValues[0] is not string) pkValues = e.Cast<object>().ToArray();
        var key = EntityMaintenance.Get(S.Types[0]).Keys.FirstOrDefault() ?? throw new SqlSugarException($"{S.Types[0].Name} has no primary key");
        var set = pkValues.Select(v => DbValue.To(v, key.PropertyInfo.PropertyType)).ToHashSet();
        return Add(s => s.Wheres.Add(new Fn((r, g) => r[0] != null && set.Contains(key.GetValue(r[0])))));
    }
    public ISugarQueryable<T> In<TParamter>(List<TParamter> pkValues) => In(pkValues.Cast<object>().ToArray());
    public ISugarQueryable<T> In<FieldType>(Expression<Func<T, object>> expression, params FieldType[] inValues) => In(expression, inValues.ToList());
    public ISugarQueryable<T> In<FieldType>(Expression<Func<T, object>> expression, List<FieldType> inValues)
    {
        var f = F(expression); var set = inValues.Cast<object>().ToList();
        return Add(s => s.Wheres.Add(new Fn((r, g) => { var v = f.F(r, g); return set.Any(x => Sorting.Compare(v, x) == 0); })));
    }
    internal Query<T> Order(LambdaExpression e, OrderByType type) => Add(s => s.Orders.Add((F(e), type == OrderByType.Desc)));
    public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) => Order(expression, type);
    public ISugarQueryable<T> OrderBy(string orderByFields)
    {
        if (string.IsNullOrWhiteSpace(orderByFields)) return this;
        if (S.Sql != null) { S.Sql.Orders.Add(orderByFields); return this; }
        foreach (var part in orderByFields.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            var words = part.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var desc = words.Length > 1 && words[^1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            var name = string.Join(" ", words.Length > 1 && (desc || words[^1].Equals("asc", StringComparison.OrdinalIgnoreCase)) ? words[..^1] : words);
            var fn = Members.ByName(S.Types, name);
            S.Orders.Add((new Fn(fn), desc));
        }
        return this;
    }
    public ISugarQueryable<T> OrderBy(List<OrderByModel> models)
    {
        foreach (var m in models ?? new()) OrderBy(Cond.Func(m.FieldName) + (m.OrderByType == OrderByType.Desc ? " DESC" : " ASC"));
        return this;
    }
    public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) => Order(expression, OrderByType.Desc);
    public ISugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) => isOrderBy ? Order(expression, type) : this;
    public ISugarQueryable<T> OrderByIF(bool isOrderBy, string orderByFields) => isOrderBy ? OrderBy(orderByFields) : this;
    public ISugarQueryable<T> OrderByPropertyName(string orderPropertyName, OrderByType? orderByType = null) =>
        OrderBy(orderPropertyName + (orderByType == OrderByType.Desc ? " desc" : ""));
    public ISugarQueryable<T> OrderByPropertyNameIF(bool isOrderBy, string orderPropertyName, OrderByType? orderByType = null) =>
        isOrderBy ? OrderByPropertyName(orderPropertyName, orderByType) : this;
    internal Query<T> Group(LambdaExpression e) => Add(s => s.Groups.Add(F(e)));
    public ISugarQueryable<T> GroupBy(Expression<Func<T, object>> expression) => Group(expression);
    public ISugarQueryable<T> GroupBy(string groupFields)
    {
        if (S.Sql != null) { S.Sql.Groups.Add(groupFields); return this; }
        // split at top-level commas only; DATE_FORMAT(col, 'fmt') groups by the formatted date
        var parts = new List<string>(); int depth = 0, start = 0;
        for (int i = 0; i < groupFields.Length; i++)
        {
            if (groupFields[i] == '(') depth++; else if (groupFields[i] == ')') depth--;
            else if (groupFields[i] == ',' && depth == 0) { parts.Add(groupFields[start..i]); start = i + 1; }
        }
        parts.Add(groupFields[start..]);
        foreach (var part in parts.Where(p => p.Trim() != ""))
        {
            var m = System.Text.RegularExpressions.Regex.Match(part.Trim(), @"^DATE_FORMAT\s*\(\s*([\w.\[\]`]+)\s*,\s*'([^']*)'\s*\)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!m.Success) { S.Groups.Add(new Fn(Members.ByName(S.Types, part))); continue; }
            var col = Members.ByName(S.Types, m.Groups[1].Value);
            var fmt = m.Groups[2].Value.Replace("%Y", "yyyy").Replace("%m", "MM").Replace("%d", "dd").Replace("%H", "HH").Replace("%i", "mm").Replace("%s", "ss");
            S.Groups.Add(new Fn((r, g) => col(r, g) is DateTime d ? d.ToString(fmt) : col(r, g)));
        }
        return this;
    }
    public ISugarQueryable<T> GroupByIF(bool isGroupBy, Expression<Func<T, object>> expression) => isGroupBy ? Group(expression) : this;
    internal Query<T> HavingAny(LambdaExpression e) => Add(s => { s.Havings.Add(F(e)); });
    public ISugarQueryable<T> Having(Expression<Func<T, bool>> expression) => HavingAny(expression);
    public ISugarQueryable<T> Having(string whereString, object parameters = null)
    {
        // Having with SQL text throws unless the query is built on table names, while SqlSugar
        // adds the text to the HAVING clause of any query.
        if (S.Sql == null) throw new NotSupportedException("Having(string) needs a query on table names");
        S.Sql.Havings.Add(whereString); S.Sql.Pars.AddRange(SqlSugarProvider.Params(parameters));
        return this;
    }
    public ISugarQueryable<T> Distinct() => Add(s => s.Distinct = true);
    public ISugarQueryable<T> Take(int num) => Add(s => s.Take = num);
    public ISugarQueryable<T> Skip(int index) => Add(s => s.Skip = index);
    public ISugarQueryable<T> AS(string tableName) => AS(tableName, null);
    public ISugarQueryable<T> AS(string tableName, string shortName)
    {
        S.QB.AsTables[shortName ?? tableName] = tableName;
        if (S.Types[0] == typeof(object) && S.Source == null) { S.Sql ??= new SqlModel(); S.Table = tableName; S.Alias = shortName; }
        else { S.Table = tableName; S.Alias = shortName; }
        return this;
    }
    public ISugarQueryable<T> AsWithAttr() => this;
    /// <summary>
    /// The table hint text is ignored, while SqlSugar writes it after the table name in the
    /// generated SQL, as in WITH(NOLOCK).
    /// </summary>
    public ISugarQueryable<T> With(string withString) => this;
    /// <summary>Row locks are not needed: a SQLite transaction holds the write lock from its start.</summary>
    public ISugarQueryable<T> TranLock(DbLockType? lockType = DbLockType.Wait) => this;
    /// <summary>
    /// The filter name is ignored and only the flag that disables global filters has any effect,
    /// while SqlSugar applies the query filter with that name.
    /// </summary>
    public ISugarQueryable<T> Filter(string FilterName, bool isDisabledGobalFilter = false) => Add(s => s.NoFilter |= isDisabledGobalFilter);
    public ISugarQueryable<T> Filter(Type type) => this;
    public ISugarQueryable<T> ClearFilter() => Add(s => s.NoFilter = true);
    /// <summary>
    /// This overload and ClearFilter(types) turn off every filter, while SqlSugar clears only the
    /// filters of the given types.
    /// </summary>
    public ISugarQueryable<T> ClearFilter<FilterType1>() => Add(s => s.NoFilter = true);
    public ISugarQueryable<T> ClearFilter(params Type[] types) => Add(s => s.NoFilter = true);
    public ISugarQueryable<T> Clone() => New(S.Clone());
    public ISugarQueryable<T> MergeTable() => new Query<T>(S.Next(typeof(T)));
    /// <summary>
    /// The SplitTable overloads return the query unchanged, so only the one table is read, while
    /// SqlSugar reads all the split tables, or those in the given time range or chosen by the
    /// function.
    /// </summary>
    public ISugarQueryable<T> SplitTable() => this;
    public ISugarQueryable<T> SplitTable(DateTime beginTime, DateTime endTime) => this;
    public ISugarQueryable<T> SplitTable(Func<List<SplitTableInfo>, IEnumerable<SplitTableInfo>> getTableNamesFunc) => this;
    public ISugarQueryable<T> Mapper(Action<T> mapperAction) => Add(s => s.Mappers.Add(o => mapperAction((T)o)));
    public ISugarQueryable<T> Mapper<TObject>(Expression<Func<T, TObject>> mapperObject, Expression<Func<T, object>> mapperField) => MapperCore(mapperObject, mapperField, false);
    public ISugarQueryable<T> Mapper<TObject>(Expression<Func<T, List<TObject>>> mapperObject, Expression<Func<T, object>> mapperField) => MapperCore(mapperObject, mapperField, true);
    /// <summary>Fills a member with the rows of its type whose primary key is the value of the field.</summary>
    ISugarQueryable<T> MapperCore(LambdaExpression target, LambdaExpression field, bool many)
    {
        var prop = (System.Reflection.PropertyInfo)((MemberExpression)target.Body).Member;
        var elem = many ? Nav.ElementType(prop.PropertyType) : prop.PropertyType;
        var key = new Fn(field); var db = S.Db;
        return Add(s => s.Mappers.Add(o =>
        {
            using var cx = ExecCtx.Enter(db);
            var pk = EntityMaintenance.Get(elem).Keys.First();
            var v = key.F(new[] { o }, null);
            var hits = cx.Table(elem).Where(c => Sorting.Compare(pk.GetValue(c), v) == 0).ToList();
            if (many) Nav.SetList(o, prop, elem, hits); else prop.SetValue(o, hits.FirstOrDefault());
        }));
    }
    public ISugarQueryable<T> IncludesAllFirstLayer(params string[] ignoreProperyNameList) => Add(s => { s.IncludeAll = true; s.IncludeIgnore = ignoreProperyNameList; });
    internal Query<T> Inc(params LambdaExpression[] es) => Add(s => s.Includes.Add(es.SelectMany(Nav.Path).ToList()));
    public ISugarQueryable<T> Includes<TReturn1>(Expression<Func<T, List<TReturn1>>> include1) => Inc(include1);
    public ISugarQueryable<T> Includes<TReturn1>(Expression<Func<T, TReturn1>> include1) => Inc(include1);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, List<TReturn2>>> include2) => Inc(include1, include2);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, TReturn2>> include2) => Inc(include1, include2);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2>(Expression<Func<T, TReturn1>> include1, Expression<Func<TReturn1, List<TReturn2>>> include2) => Inc(include1, include2);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2>(Expression<Func<T, TReturn1>> include1, Expression<Func<TReturn1, TReturn2>> include2) => Inc(include1, include2);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, List<TReturn2>>> include2, Expression<Func<TReturn2, List<TReturn3>>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, TReturn1>> include1, Expression<Func<TReturn1, TReturn2>> include2, Expression<Func<TReturn2, TReturn3>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, List<TReturn2>>> include2, Expression<Func<TReturn2, TReturn3>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, TReturn2>> include2, Expression<Func<TReturn2, List<TReturn3>>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, List<TReturn1>>> include1, Expression<Func<TReturn1, TReturn2>> include2, Expression<Func<TReturn2, TReturn3>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, TReturn1>> include1, Expression<Func<TReturn1, List<TReturn2>>> include2, Expression<Func<TReturn2, List<TReturn3>>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, TReturn1>> include1, Expression<Func<TReturn1, List<TReturn2>>> include2, Expression<Func<TReturn2, TReturn3>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> Includes<TReturn1, TReturn2, TReturn3>(Expression<Func<T, TReturn1>> include1, Expression<Func<TReturn1, TReturn2>> include2, Expression<Func<TReturn2, List<TReturn3>>> include3) => Inc(include1, include2, include3);
    public ISugarQueryable<T> AddJoinInfo(string tableName, string shortName, string joinWhere, JoinType type = JoinType.Left)
    {
        if (S.Sql == null)
        {
            S.Sql = new SqlModel();
            foreach (var (sql, pars) in S.RootSql) { S.Sql.Wheres.Add(sql); S.Sql.Pars.AddRange(pars); }
            S.RootSql.Clear();
        }
        if (S.QB.AsTables.Count == 0 && S.Table == null) S.QB.AsTables[S.Alias ?? "t"] = EntityMaintenance.Get(S.Types[0]).DbTableName;
        S.QB.JoinQueryInfos.Add(new JoinQueryInfo { TableName = tableName, ShortName = shortName, JoinWhere = joinWhere, JoinType = type, JoinIndex = S.QB.JoinQueryInfos.Count + 1 });
        return this;
    }
    public ISugarQueryable<T> AddJoinInfo(string tableName, string shortName, IFuncModel models, JoinType type = JoinType.Left) => AddJoinInfo(tableName, shortName, Cond.Func(models), type);
    public ISugarQueryable<T> AddJoinInfo(Type joinEntityType, string shortName, string joinWhere, JoinType type = JoinType.Left)
    {
        S.Db.Table(EntityMaintenance.Get(joinEntityType));
        return AddJoinInfo(EntityMaintenance.Get(joinEntityType).DbTableName, shortName, joinWhere, type);
    }
    public ISugarQueryable<T> Select(List<SelectModel> models)
    {
        var items = models.Select(m => Cond.Func(m.FieldName) + (string.IsNullOrEmpty(m.AsName) ? "" : " AS \"" + m.AsName + "\"")).ToList();
        return Select(string.Join(", ", items));
    }
    public ISugarQueryable<T> Select(string select)
    {
        if (S.Sql != null) { S.Sql.Selects.Add(select); return this; }
        return new Query<T>(SelectByNames(select, typeof(T)));
    }
    public ISugarQueryable<TResult> Select<TResult>(string select) => S.Sql != null ? new Query<TResult>(Sel(select)) : new Query<TResult>(SelectByNames(select, typeof(TResult)));
    public ISugarQueryable<object> Select(string select, Type resultType) => S.Sql != null ? new Query<object>(Sel(select)) : new Query<object>(SelectByNames(select, resultType));
    QState Sel(string select) { S.Sql.Selects.Add(select); return S; }
    /// <summary>"a, t.b AS c": members by name into a dictionary row (or the named type).</summary>
    QState SelectByNames(string select, Type result)
    {
        var items = select.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x =>
        {
            var parts = System.Text.RegularExpressions.Regex.Split(x.Trim(), @"\s+as\s+|\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return (Get: Members.ByName(S.Types, parts[0]), Name: Members.Strip(parts[^1]));
        }).ToList();
        var dict = result == typeof(object) || typeof(IDictionary<string, object>).IsAssignableFrom(result);
        var info = dict ? null : EntityMaintenance.Get(result);
        return Stage(new Fn((r, g) =>
        {
            if (dict) { IDictionary<string, object> d = new System.Dynamic.ExpandoObject(); foreach (var i in items) d[i.Name] = i.Get(r, g); return d; }
            var o = info.Create();
            foreach (var i in items) info.Column(i.Name)?.Set(o, i.Get(r, g));
            return o;
        }), result);
    }
    internal QState Stage(Fn select, Type result, bool agg = false)
    {
        var p = S.Clone();
        p.Select = select; p.SelectAgg = agg;
        return p.Next(result);
    }
    internal ISugarQueryable<TResult> SelectAny<TResult>(LambdaExpression e, bool autoFill = false)
    {
        var fn = F(e);
        // a MemberInit body (new T { A = .. }) or a bare new T(): the unset members are filled by name
        // a bare new T() with no arguments selects T's members by name even without isAutoFill
        var set = e.Body is NewExpression bare && bare.Arguments.Count == 0 && bare.Members == null ? new HashSet<string>()
            : !autoFill ? null : e.Body is MemberInitExpression mi ? mi.Bindings.Select(b => b.Member.Name).ToHashSet()
            : e.Body is NewExpression ne && ne.Members == null ? new HashSet<string>() : null;
        if (set != null)
        {
            var inner = fn.F; var types = S.Types;
            fn = new Fn((r, g) => { var o = inner(r, g); Members.Fill(o, r, types, set); return o; }) { Expr = e };
        }
        if (typeof(TResult) == typeof(object))
        {
            // rows of a query on object/dynamic come out as dictionaries keyed by member name
            var inner = fn.F;
            fn = new Fn((r, g) => Members.ToRow(inner(r, g))) { Expr = e, Slots = fn.Slots };
        }
        return new Query<TResult>(Stage(fn, typeof(TResult), Compiler.HasAggregate(e)));
    }
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) => SelectAny<TResult>(expression);
    public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression, bool isAutoFill) => SelectAny<TResult>(expression, isAutoFill);
    public ISugarQueryable<TResult> Select<TResult>() => new Query<TResult>(Stage(new Fn(Members.MapByName(S.Types, typeof(TResult))), typeof(TResult)));

    internal void JoinCore(Type t, JoinType kind, LambdaExpression on, Func<ExecCtx, List<object>> source = null, string table = null)
    {
        S.Types.Add(t);
        S.Joins.Add(new JoinDef { Type = t, Kind = kind, On = on == null ? null : F(on), Source = source, Table = table });
    }
    ISugarQueryable<T, T2> J<T2>(JoinType kind, Expression<Func<T, T2, bool>> on, ISugarQueryable<T2> q = null, string table = null)
    {
        JoinCore(typeof(T2), kind, on, q == null ? null : ((Query<T2>)q).S.Run, table);
        return new Query<T, T2>(S);
    }
    public ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => J(JoinType.Left, joinExpression);
    public ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression, string tableName) => J(JoinType.Left, joinExpression, null, tableName);
    public ISugarQueryable<T, T2> LeftJoin<T2>(ISugarQueryable<T2> joinQueryable, Expression<Func<T, T2, bool>> joinExpression) => J(JoinType.Left, joinExpression, joinQueryable);
    public ISugarQueryable<T, T2> LeftJoinIF<T2>(bool isJoin, Expression<Func<T, T2, bool>> joinExpression) => J<T2>(JoinType.Left, isJoin ? joinExpression : (a, b) => false);
    public ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => J(JoinType.Inner, joinExpression);
    public ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression, string tableName) => J(JoinType.Inner, joinExpression, null, tableName);
    public ISugarQueryable<T, T2> InnerJoin<T2>(ISugarQueryable<T2> joinQueryable, Expression<Func<T, T2, bool>> joinExpression) => J(JoinType.Inner, joinExpression, joinQueryable);
    public ISugarQueryable<T, T2> InnerJoinIF<T2>(bool isJoin, Expression<Func<T, T2, bool>> joinExpression) => isJoin ? J(JoinType.Inner, joinExpression) : J<T2>(JoinType.Left, (a, b) => false);
    public ISugarQueryable<T, T2> RightJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => J(JoinType.Right, joinExpression);
    public ISugarQueryable<T, T2> FullJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => J(JoinType.Full, joinExpression);

    public ISugarQueryable<T> IgnoreColumns(Expression<Func<T, object>> columns) => IgnoreColumns(Write.Names(columns).ToArray());
    public ISugarQueryable<T> IgnoreColumns(params string[] columns)
    {
        var props = columns.Select(c => Members.Prop(typeof(T), c)).Where(p => p?.CanWrite == true).ToList();
        return Add(s => s.Mappers.Insert(0, o => { foreach (var p in props) p.SetValue(o, DbValue.To(null, p.PropertyType)); }));
    }
    public ISugarQueryable<T> AddParameters(object parameters) { S.QB.Parameters.AddRange(SqlSugarProvider.Params(parameters)); return this; }

    // ---- results ----
    internal List<object> Exec(int? skip = null, int? take = null) => Exec(skip, take, out _);
    internal List<object> Exec(int? skip, int? take, out int total)
    {
        using var cx = ExecCtx.Enter(S.Db);
        return S.Run(cx, skip, take, out total);
    }
    static T Cast(object o) => o is T t ? t : (T)DbValue.To(o, typeof(T));
    ISugarQueryable<T> With(Expression<Func<T, bool>> e) => e == null ? this : Clone().Where(e);
    public List<T> ToList() => Exec().Select(Cast).ToList();
    public List<TResult> ToList<TResult>() => Exec().Select(o => o is TResult t ? t : (TResult)DbValue.To(o, typeof(TResult))).ToList();
    /// <summary>
    /// The async methods here run the query synchronously and return a completed task, and any
    /// CancellationToken is ignored, while SqlSugar does the database work asynchronously.
    /// </summary>
    public Task<List<T>> ToListAsync() => Task.FromResult(ToList());
    public Task<List<T>> ToListAsync(CancellationToken token) => Task.FromResult(ToList());
    public List<TResult> ToList<TResult>(Expression<Func<T, TResult>> expression) => Select(expression).ToList();
    public Task<List<TResult>> ToListAsync<TResult>(Expression<Func<T, TResult>> expression) => Task.FromResult(ToList(expression));
    public T[] ToArray() => ToList().ToArray();
    public Task<T[]> ToArrayAsync() => Task.FromResult(ToArray());
    public List<T> ToPageList(int pageIndex, int pageSize) => Exec((Page(pageIndex) - 1) * pageSize, pageSize).Select(Cast).ToList();
    public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
    {
        var r = Exec((Page(pageIndex) - 1) * pageSize, pageSize, out var total).Select(Cast).ToList();
        totalNumber = total;
        return r;
    }
    public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber, ref int totalPage)
    {
        var r = ToPageList(pageIndex, pageSize, ref totalNumber);
        totalPage = pageSize > 0 ? (totalNumber + pageSize - 1) / pageSize : 0;
        return r;
    }
    public List<T> ToOffsetPage(int pageIndex, int pageSize) => ToPageList(pageIndex, pageSize);
    public List<T> ToOffsetPage(int pageIndex, int pageSize, ref int totalNumber) => ToPageList(pageIndex, pageSize, ref totalNumber);
    public Task<List<T>> ToPageListAsync(int pageIndex, int pageSize) => Task.FromResult(ToPageList(pageIndex, pageSize));
    public Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber)
    {
        int t = 0; var r = ToPageList(pageIndex, pageSize, ref t); totalNumber.Value = t;
        return Task.FromResult(r);
    }
    public Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber, RefAsync<int> totalPage)
    {
        int t = 0, p = 0; var r = ToPageList(pageIndex, pageSize, ref t, ref p); totalNumber.Value = t; totalPage.Value = p;
        return Task.FromResult(r);
    }
    public Task<List<T>> ToOffsetPageAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber) => ToPageListAsync(pageIndex, pageSize, totalNumber);
    public T First() => Exec(null, 1).Select(Cast).FirstOrDefault();
    public T First(Expression<Func<T, bool>> expression) => With(expression).First();
    public Task<T> FirstAsync() => Task.FromResult(First());
    public Task<T> FirstAsync(Expression<Func<T, bool>> expression) => Task.FromResult(First(expression));
    public Task<T> FirstAsync(CancellationToken token) => Task.FromResult(First());
    public T Single()
    {
        var r = Exec(null, 2);
        if (r.Count > 1) throw new SqlSugarException("Single: the query returned more than one row");
        return r.Select(Cast).FirstOrDefault();
    }
    public T Single(Expression<Func<T, bool>> expression) => With(expression).Single();
    public Task<T> SingleAsync() => Task.FromResult(Single());
    public Task<T> SingleAsync(Expression<Func<T, bool>> expression) => Task.FromResult(Single(expression));
    public T InSingle(object pkValue) => Clone().In(pkValue).Single();
    public Task<T> InSingleAsync(object pkValue) => Task.FromResult(InSingle(pkValue));
    public bool Any() => Count() > 0;
    public bool Any(Expression<Func<T, bool>> expression) => With(expression).Any();
    public Task<bool> AnyAsync() => Task.FromResult(Any());
    public Task<bool> AnyAsync(Expression<Func<T, bool>> expression) => Task.FromResult(Any(expression));
    public int Count() => Exec().Count;
    public int Count(Expression<Func<T, bool>> expression) => With(expression).Count();
    public Task<int> CountAsync() => Task.FromResult(Count());
    public Task<int> CountAsync(Expression<Func<T, bool>> expression) => Task.FromResult(Count(expression));
    internal TResult Aggregate<TResult>(string name, LambdaExpression e)
    {
        var f = Compiler.Compile(e);
        var rows = Exec().Select(o => new[] { o }).ToList();
        var r = Agg.Run(name, rows, row => f(row, null), typeof(TResult));
        return r == null ? default : (TResult)r;
    }
    public TResult Sum<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("AggregateSum", expression);
    public Task<TResult> SumAsync<TResult>(Expression<Func<T, TResult>> expression) => Task.FromResult(Sum(expression));
    public TResult Max<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("AggregateMax", expression);
    public Task<TResult> MaxAsync<TResult>(Expression<Func<T, TResult>> expression) => Task.FromResult(Max(expression));
    public TResult Min<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("AggregateMin", expression);
    public Task<TResult> MinAsync<TResult>(Expression<Func<T, TResult>> expression) => Task.FromResult(Min(expression));
    public TResult Avg<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("AggregateAvg", expression);
    public Task<TResult> AvgAsync<TResult>(Expression<Func<T, TResult>> expression) => Task.FromResult(Avg(expression));
    public DataTable ToDataTable()
    {
        var items = Exec();
        // no rows: the columns still come from the projected type (new { .. } of a Select<object>)
        return Rows.ToDataTable(items, items.Count == 0 && typeof(T) == typeof(object) ? Rows.ProjectedType(S) ?? typeof(T) : typeof(T));
    }
    public Task<DataTable> ToDataTableAsync() => Task.FromResult(ToDataTable());
    public DataTable ToDataTablePage(int pageIndex, int pageSize, ref int totalNumber)
    {
        var r = Exec((Page(pageIndex) - 1) * pageSize, pageSize, out var total);
        totalNumber = total;
        return Rows.ToDataTable(r, typeof(T));
    }
    public Task<DataTable> ToDataTablePageAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber)
    {
        int t = 0; var r = ToDataTablePage(pageIndex, pageSize, ref t); totalNumber.Value = t;
        return Task.FromResult(r);
    }
    public string ToJson() => JsonConvert.SerializeObject(ToList());
    public Task<string> ToJsonAsync() => Task.FromResult(ToJson());
    public Dictionary<string, object> ToDictionary(Expression<Func<T, object>> key, Expression<Func<T, object>> value)
    {
        var k = Compiler.Compile(key); var v = Compiler.Compile(value);
        var d = new Dictionary<string, object>();
        foreach (var o in Exec()) d[k(new[] { o }, null)?.ToString() ?? ""] = v(new[] { o }, null);
        return d;
    }
    public Task<Dictionary<string, object>> ToDictionaryAsync(Expression<Func<T, object>> key, Expression<Func<T, object>> value) => Task.FromResult(ToDictionary(key, value));
    public List<Dictionary<string, object>> ToDictionaryList() => new ContextMethods().DataTableToDictionaryList(ToDataTable());
    public Task<List<Dictionary<string, object>>> ToDictionaryListAsync() => Task.FromResult(ToDictionaryList());

    // ---- trees: parent id members and the primary key ----
    static EntityColumnInfo Pk() => EntityMaintenance.Get(typeof(T)).Keys.FirstOrDefault() ?? throw new SqlSugarException($"{typeof(T).Name} has no primary key");
    public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue)
    {
        var all = ToList();
        var pid = Compiler.Compile(parentIdExpression); var pk = Pk();
        var body = childListExpression.Body is UnaryExpression u ? u.Operand : childListExpression.Body;
        var prop = (System.Reflection.PropertyInfo)((MemberExpression)body).Member;
        var elem = Nav.ElementType(prop.PropertyType);
        var byParent = all.GroupBy(o => pid(new object[] { o }, null)?.ToString() ?? "").ToDictionary(g => g.Key, g => g.ToList());
        foreach (var o in all)
            Nav.SetList(o, prop, elem, byParent.TryGetValue(pk.GetValue(o)?.ToString() ?? "\0", out var l) ? l.Cast<object>() : Enumerable.Empty<object>());
        var root = rootValue?.ToString() ?? "";
        var ids = all.Select(o => pk.GetValue(o)?.ToString()).ToHashSet();
        return all.Where(o => (pid(new object[] { o }, null)?.ToString() ?? "") == root || rootValue == null && !ids.Contains(pid(new object[] { o }, null)?.ToString())).ToList();
    }
    public Task<List<T>> ToTreeAsync(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue) =>
        Task.FromResult(ToTree(childListExpression, parentIdExpression, rootValue));
    /// <summary>
    /// childIds is ignored and the tree is built exactly as in the overload without it.
    /// </summary>
    public Task<List<T>> ToTreeAsync(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds) =>
        Task.FromResult(ToTree(childListExpression, parentIdExpression, rootValue));
    public List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, bool isContainOneself = true)
    {
        var all = ToList(); var pid = Compiler.Compile(parentIdExpression); var pk = Pk();
        var result = new List<T>(); var seen = new HashSet<string>();
        var frontier = new Queue<string>(); frontier.Enqueue(primaryKeyValue?.ToString());
        if (isContainOneself) result.AddRange(all.Where(o => pk.GetValue(o)?.ToString() == primaryKeyValue?.ToString()));
        while (frontier.Count > 0)
        {
            var id = frontier.Dequeue();
            if (!seen.Add(id ?? "")) continue;
            foreach (var c in all.Where(o => pid(new object[] { o }, null)?.ToString() == id)) { result.Add(c); frontier.Enqueue(pk.GetValue(c)?.ToString()); }
        }
        return result;
    }
    public Task<List<T>> ToChildListAsync(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, bool isContainOneself = true) =>
        Task.FromResult(ToChildList(parentIdExpression, primaryKeyValue, isContainOneself));
    public List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue)
    {
        var all = ToList(); var pid = Compiler.Compile(parentIdExpression); var pk = Pk();
        var byId = all.GroupBy(o => pk.GetValue(o)?.ToString()).ToDictionary(g => g.Key ?? "", g => g.First());
        var result = new List<T>(); var seen = new HashSet<string>();
        for (var id = primaryKeyValue?.ToString(); id != null && seen.Add(id) && byId.TryGetValue(id, out var o);)
        { result.Add(o); id = pid(new object[] { o }, null)?.ToString(); }
        return result;
    }
    public Task<List<T>> ToParentListAsync(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue) => Task.FromResult(ToParentList(parentIdExpression, primaryKeyValue));
    /// <summary>
    /// All rows are read at once through ToList, and singleMaxReads and setIds are ignored, while
    /// SqlSugar reads the rows in batches of singleMaxReads.
    /// </summary>
    public void ForEach(Action<T> action, int singleMaxReads = 300, List<object> setIds = null) => ToList().ForEach(action);
    /// <summary>
    /// SQL text exists only for a query built on table names (S.Sql), and any other query gives an
    /// empty string and, from ToSql, an empty parameter list, while SqlSugar returns the generated
    /// SELECT for every query.
    /// </summary>
    public string ToSqlString() => S.Sql?.Text(S) ?? "";
    public KeyValuePair<string, List<SugarParameter>> ToSql() => new(ToSqlString(), S.Sql?.Pars ?? new());
}

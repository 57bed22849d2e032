// Stand-in for SqlSugar: the query engine. Rows (one object per table slot) are loaded from SQLite, joined (hash join on
// equality keys), filtered, grouped, ordered and projected in memory with compiled expressions; navigation properties are
// filled from [Navigate]. A query on `object` given table names (AS/AddJoinInfo) is turned into SQL instead.
using System.Collections;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar;

internal sealed class Fn
{
    internal LambdaExpression Expr; internal RowFn F; internal int[] Slots;
    internal Fn(LambdaExpression e, int[] slots = null) { Expr = e; Slots = slots; F = Compiler.Compile(e, slots); }
    internal Fn(RowFn f) { F = f; }
}

internal sealed class JoinDef
{
    internal Type Type; internal JoinType Kind; internal Fn On; internal Func<ExecCtx, List<object>> Source; internal string Table;
    internal (RowFn Left, RowFn Right)? Keys; internal bool KeysDone;
}

/// <summary>One evaluation of a query (and its sub-queries): the store client and the tables already loaded.</summary>
internal sealed class ExecCtx : IDisposable
{
    [ThreadStatic] static ExecCtx current;
    internal static ExecCtx Current => current;
    internal SqlSugarProvider Db;
    ExecCtx outer; int rowNo;
    readonly Dictionary<(Type, string, bool), List<object>> tables = new();
    internal static ExecCtx Enter(SqlSugarProvider db)
    {
        if (current != null && current.Db == db) return new ExecCtx { Db = db, outer = current, shared = current };
        var c = new ExecCtx { Db = db, outer = current };
        return current = c;
    }
    ExecCtx shared;
    internal int NextRowNumber() => ++(shared ?? this).rowNo;
    internal void ResetRowNumber() => (shared ?? this).rowNo = 0;
    public void Dispose() { if (shared == null) current = outer; }

    internal List<object> Table(Type t, string table = null, bool noFilter = false, List<(string Sql, List<SugarParameter> Pars)> where = null, string alias = null)
    {
        if (shared != null) return shared.Table(t, table, noFilter, where, alias);
        var key = (t, table, noFilter);
        if ((where == null || where.Count == 0) && tables.TryGetValue(key, out var hit)) return hit;
        var e = EntityMaintenance.Get(t);
        if (e.Create == null) throw new SqlSugarException($"{t.Name} is not an entity class");
        var conds = where?.ToList() ?? new();
        if (!noFilter)
            foreach (var f in Db.Shared.Filter.Lambdas(t))
            {
                var fp = new List<SugarParameter>();
                if (Pushdown.Sql(f, f.Parameters[0], e, fp) is { } s) conds.Add((s.Replace("@__w", "@__f" + conds.Count + "_"), fp.Select(p => new SugarParameter(p.ParameterName.Replace("@__w", "@__f" + conds.Count + "_"), p.Value)).ToList()));
            }
        var sql = conds.Count == 0 ? null : string.Join(" AND ", conds.Select(w => "(" + w.Sql + ")"));
        var items = Db.LoadRows(e, table, sql, conds.SelectMany(w => w.Pars).ToList(), alias).Select(x => x.Item);
        if (!noFilter) foreach (var f in Db.Shared.Filter.For(t)) items = items.Where(f);
        var list = items.ToList();
        if (where == null || where.Count == 0) tables[key] = list;
        return list;
    }
}

/// <summary>The state of a query: sources, joins, clauses. A Select ends a stage; the next stage reads its results.</summary>
internal sealed class QState
{
    internal SqlSugarProvider Db;
    internal List<Type> Types = new();
    internal Func<ExecCtx, List<object>> Source;
    internal string Table, Alias;
    internal List<(string Sql, List<SugarParameter> Pars)> RootSql = new();
    internal List<JoinDef> Joins = new();
    internal List<Fn> Wheres = new(), Groups = new(), Havings = new();
    internal List<(Fn Key, bool Desc)> Orders = new();
    internal Fn Select; internal bool SelectAgg;
    internal bool Distinct, NoFilter;
    internal int? Skip, Take;
    internal List<List<NavStep>> Includes = new();
    internal bool IncludeAll; internal string[] IncludeIgnore;
    internal List<Action<object>> Mappers = new();
    internal QueryBuilder QB = new();
    internal SqlModel Sql;

    internal QState(SqlSugarProvider db, Type t) { Db = db; Types.Add(t); }

    internal QState Clone()
    {
        var c = (QState)MemberwiseClone();
        c.Types = new(Types); c.RootSql = new(RootSql); c.Joins = new(Joins); c.Wheres = new(Wheres); c.Groups = new(Groups);
        c.Havings = new(Havings); c.Orders = new(Orders); c.Includes = new(Includes); c.Mappers = new(Mappers);
        c.QB = QB.Clone(); c.Sql = Sql?.Clone();
        return c;
    }

    /// <summary>A new stage whose rows are the results of this one.</summary>
    internal QState Next(Type t) => new(Db, t) { Source = Run };

    internal List<object> Run(ExecCtx cx) => Run(cx, null, null, out _);

    /// <summary>
    /// Each stage is evaluated in memory: the root table is loaded (with the pushable parts of
    /// Where sent as SQL), then joins, filters, grouping, ordering and projection work on the
    /// loaded rows, whereas SqlSugar sends one SQL statement holding all of them to the database.
    /// </summary>
    internal List<object> Run(ExecCtx cx, int? skip, int? take, out int total)
    {
        List<object> results;
        bool selected = Select != null;
        if (Sql != null) results = Sql.Run(this, cx);
        else
        {
            int n = Types.Count;
            var items = Source != null ? Source(cx) : cx.Table(Types[0], Table, NoFilter, Pushed(0, RootSql), Alias);
            var rows = new List<object[]>(items.Count);
            foreach (var o in items) { var r = new object[n]; r[0] = o; rows.Add(r); }
            for (int k = 0; k < Joins.Count; k++) rows = Join(cx, rows, Joins[k], k + 1, n);
            Nav.Auto(cx, this, rows);
            foreach (var w in Wheres) rows = rows.FindAll(r => w.F(r, null) is true);
            List<(object[] First, List<object[]> Rows)> units;
            if (Groups.Count > 0)
            {
                var map = new Dictionary<object, List<object[]>>(ValueComparer.Instance);
                var order = new List<List<object[]>>();
                foreach (var r in rows)
                {
                    var key = Groups.Count == 1 ? Groups[0].F(r, null) : Groups.Select(g => g.F(r, null)).ToArray();
                    if (!map.TryGetValue(key ?? DBNull.Value, out var l)) { map[key ?? DBNull.Value] = l = new(); order.Add(l); }
                    l.Add(r);
                }
                units = order.Select(l => (l[0], l)).ToList();
            }
            else if (SelectAgg || Havings.Count > 0) units = new() { (rows.FirstOrDefault() ?? new object[n], rows) };
            else units = rows.Select(r => (r, (List<object[]>)null)).ToList();
            foreach (var h in Havings) units = units.FindAll(u => h.F(u.First, u.Rows) is true);
            if (Orders.Count > 0)
            {
                IOrderedEnumerable<(object[] First, List<object[]> Rows)> o = null;
                foreach (var (key, desc) in Orders)
                {
                    Func<(object[] First, List<object[]> Rows), object> f = u => key.F(u.First, u.Rows ?? new List<object[]> { u.First });
                    o = o == null ? (desc ? units.OrderByDescending(f, Sorting.Comparer) : units.OrderBy(f, Sorting.Comparer))
                        : (desc ? o.ThenByDescending(f, Sorting.Comparer) : o.ThenBy(f, Sorting.Comparer));
                }
                units = o!.ToList();
            }
            if (selected && (Includes.Count > 0 || IncludeAll)) Nav.Include(cx, units.Select(u => u.First[0]).ToList(), Types[0], Includes, IncludeAll, IncludeIgnore);
            if (selected)
            {
                cx.ResetRowNumber();
                results = units.Select(u => Select.F(u.First, u.Rows ?? new List<object[]> { u.First })).ToList();
            }
            else results = units.Select(u => u.First[0]).ToList();
        }
        if (Distinct) results = results.Distinct(ValueComparer.Instance).ToList();
        total = results.Count;
        skip ??= Skip; take ??= Take;
        // Paging slices the in-memory results after total has been counted, whereas SqlSugar pages
        // in the SQL itself.
        if (skip > 0) results = results.Skip(skip.Value).ToList();
        if (take != null) results = results.Take(take.Value).ToList();
        if (!selected && Sql == null && (Includes.Count > 0 || IncludeAll)) Nav.Include(cx, results, Types[0], Includes, IncludeAll, IncludeIgnore);
        foreach (var m in Mappers) foreach (var r in results) m(r);
        return results;
    }

    /// <summary>The SQL conditions for loading the table of a slot, with the pushable parts of the Where clauses.</summary>
    List<(string Sql, List<SugarParameter> Pars)> Pushed(int slot, List<(string Sql, List<SugarParameter> Pars)> given)
    {
        if (Source != null && slot == 0 || Sql != null || Joins.Any(j => j.Kind is JoinType.Right or JoinType.Full)) return given;
        var e = EntityMaintenance.Get(Types[slot]);
        var pars = new List<SugarParameter>(); var parts = new List<string>();
        foreach (var w in Wheres.Where(w => w.Expr != null))
            for (int i = 0; i < w.Expr.Parameters.Count; i++)
                if ((w.Slots?[i] ?? i) == slot && Pushdown.Sql(w.Expr, w.Expr.Parameters[i], e, pars) is { } s) parts.Add(s);
        if (parts.Count == 0) return given;
        return (given ?? new()).Append((string.Join(" AND ", parts), pars)).ToList();
    }

    List<object[]> Join(ExecCtx cx, List<object[]> rows, JoinDef j, int k, int n)
    {
        // The whole right table is loaded (inner joins also push their pushable Where parts) and
        // rows are matched through a hash index on the equality keys, whereas SqlSugar emits a SQL
        // JOIN.
        var right = j.Source != null ? j.Source(cx) : cx.Table(j.Type, j.Table, NoFilter, j.Kind == JoinType.Inner ? Pushed(k, null) : null);
        if (!j.KeysDone) { j.Keys = EquiKeys(j.On, k); j.KeysDone = true; }
        Dictionary<object, List<object>> index = null;
        if (j.Keys is { } keys)
        {
            index = new(ValueComparer.Instance);
            var rightRow = new object[n];
            foreach (var o in right)
            {
                rightRow[k] = o;
                var key = keys.Right(rightRow, null);
                if (HasNull(key)) continue;
                if (!index.TryGetValue(key, out var l)) index[key] = l = new();
                l.Add(o);
            }
        }
        var matched = j.Kind is JoinType.Right or JoinType.Full ? new HashSet<object>(ReferenceEqualityComparer.Instance) : null;
        var result = new List<object[]>();
        foreach (var r in rows)
        {
            IEnumerable<object> cands = right;
            if (index != null)
            {
                var key = j.Keys.Value.Left(r, null);
                cands = !HasNull(key) && index.TryGetValue(key, out var l) ? l : Enumerable.Empty<object>();
            }
            bool any = false;
            foreach (var o in cands)
            {
                r[k] = o;
                if (j.On == null || j.On.F(r, null) is true) { result.Add((object[])r.Clone()); any = true; matched?.Add(o); }
            }
            r[k] = null;
            if (!any && j.Kind is JoinType.Left or JoinType.Full) result.Add(r);
        }
        if (matched != null)
            foreach (var o in right.Where(o => !matched.Contains(o))) { var nr = new object[n]; nr[k] = o; result.Add(nr); }
        return result;
    }

    static bool HasNull(object key) => key == null || key is object[] a && a.Any(v => v == null);

    /// <summary>Equality conditions between the new slot k and the earlier slots become hash keys.</summary>
    static (RowFn, RowFn)? EquiKeys(Fn on, int k)
    {
        if (on?.Expr == null) return null;
        var ps = on.Expr.Parameters;
        int Slot(ParameterExpression p) => on.Slots?[ps.IndexOf(p)] ?? ps.IndexOf(p);
        var lefts = new List<Expression>(); var rights = new List<Expression>();
        void Walk(Expression e)
        {
            if (e.NodeType == ExpressionType.AndAlso) { var b = (BinaryExpression)e; Walk(b.Left); Walk(b.Right); return; }
            if (e.NodeType != ExpressionType.Equal) return;
            var eq = (BinaryExpression)e;
            var l = Params.Of(eq.Left).Where(ps.Contains).Select(Slot).ToList();
            var r = Params.Of(eq.Right).Where(ps.Contains).Select(Slot).ToList();
            if (l.Count > 0 && l.All(s => s < k) && r.Count > 0 && r.All(s => s == k)) { lefts.Add(eq.Left); rights.Add(eq.Right); }
            else if (r.Count > 0 && r.All(s => s < k) && l.Count > 0 && l.All(s => s == k)) { lefts.Add(eq.Right); rights.Add(eq.Left); }
        }
        Walk(on.Expr.Body);
        if (lefts.Count == 0) return null;
        RowFn Make(List<Expression> parts) => Compiler.Compile(Expression.Lambda(parts.Count == 1 ? Expression.Convert(parts[0], typeof(object))
            : Expression.NewArrayInit(typeof(object), parts.Select(p => Expression.Convert(p, typeof(object)))), ps), on.Slots);
        return (Make(lefts), Make(rights));
    }
}

/// <summary>The lambda parameters an expression uses.</summary>
internal sealed class Params : ExpressionVisitor
{
    readonly HashSet<ParameterExpression> found = new();
    internal static HashSet<ParameterExpression> Of(Expression e) { var v = new Params(); v.Visit(e); return v.found; }
    protected override Expression VisitParameter(ParameterExpression node) { found.Add(node); return node; }
}

/// <summary>One step of an include path: a navigation property, optionally filtered.</summary>
internal sealed class NavStep
{
    internal PropertyInfo Prop; internal LambdaExpression Filter;
    public override bool Equals(object obj) => obj is NavStep s && s.Prop == Prop && s.Filter == Filter;
    public override int GetHashCode() => Prop.GetHashCode();
}

/// <summary>Fills navigation properties declared with [Navigate].</summary>
internal static class Nav
{
    internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(string) ? t.GetGenericArguments()[0] : null;

    /// <summary>Parses x => x.A.B, x => x.List.Where(..).ToList() into steps.</summary>
    internal static List<NavStep> Path(LambdaExpression e)
    {
        var steps = new List<NavStep>();
        LambdaExpression filter = null;
        var body = e.Body;
        while (body is UnaryExpression u) body = u.Operand;
        while (body is MethodCallExpression m)
        {
            if (m.Method.Name == "Where" && m.Arguments.Count == 2) filter ??= (LambdaExpression)StripQuote(m.Arguments[1]);
            body = m.Object ?? m.Arguments[0];
        }
        for (var x = body; x is MemberExpression me; x = me.Expression)
            steps.Insert(0, new NavStep { Prop = (PropertyInfo)me.Member });
        if (filter != null && steps.Count > 0) steps[^1].Filter = filter;
        return steps;
    }
    static Expression StripQuote(Expression e) => e is UnaryExpression { NodeType: ExpressionType.Quote } q ? q.Operand : e;

    /// <summary>
    /// Children are read from the whole child table of this evaluation and matched to their parents
    /// in memory, whereas SqlSugar queries the children by the parents' key values.
    /// </summary>
    internal static void Include(ExecCtx cx, List<object> items, Type type, List<List<NavStep>> paths, bool all, string[] ignore)
    {
        var list = paths.ToList();
        if (all)
            foreach (var c in EntityMaintenance.Get(type).Columns.Where(c => c.Navigat != null && !(ignore ?? Array.Empty<string>()).Contains(c.PropertyName)))
                list.Add(new() { new NavStep { Prop = c.PropertyInfo } });
        var done = new HashSet<string>();
        foreach (var p in list)
            for (int i = 0; i < p.Count; i++)
            {
                var key = string.Join(".", p.Take(i + 1).Select(s => s.Prop.Name));
                if (done.Add(key)) Fill(cx, Walk(items, p.Take(i)), p[i]);
            }
    }

    static List<object> Walk(List<object> items, IEnumerable<NavStep> steps)
    {
        foreach (var s in steps)
            items = items.Where(o => o != null && s.Prop.DeclaringType!.IsInstanceOfType(o)).SelectMany(o => s.Prop.GetValue(o) switch
            {
                null => Enumerable.Empty<object>(),
                string str => new object[] { str },
                IEnumerable e => e.Cast<object>(),
                var v => new[] { v },
            }).ToList();
        return items;
    }

    static object Norm(object v) => v switch
    {
        null => null,
        string s => s,
        Enum e => Convert.ToDecimal(e),
        IConvertible c when v.GetType().IsPrimitive || v is decimal => Convert.ToDecimal(c),
        _ => v,
    };

    static void Fill(ExecCtx cx, List<object> parents, NavStep step)
    {
        parents = parents.Where(o => o != null && step.Prop.DeclaringType!.IsInstanceOfType(o)).Distinct(ReferenceEqualityComparer.Instance).ToList();
        if (parents.Count == 0) return;
        var pi = EntityMaintenance.Get(parents[0].GetType());
        var col = pi.Column(step.Prop.Name);
        var nav = col?.Navigat;
        if (nav == null) return;
        var elem = ElementType(step.Prop.PropertyType);
        var childType = elem ?? step.Prop.PropertyType;
        var ci = EntityMaintenance.Get(childType);
        var children = cx.Table(childType);
        if (step.Filter != null) { var f = Compiler.Predicate(step.Filter); children = children.Where(f).ToList(); }
        EntityColumnInfo Need(EntityInfo e, string name) => (name == null ? e.Keys.FirstOrDefault() : e.Column(name))
            ?? throw new SqlSugarException($"Navigate {step.Prop.Name}: no column {name ?? "primary key"} on {e.EntityName}");
        switch (nav.GetNavigateType())
        {
            case NavigateType.OneToOne:
            case NavigateType.ManyToOne:
            case NavigateType.Dynamic when elem == null:
            {
                var fk = Need(pi, nav.GetName()); var pk = Need(ci, nav.GetName2());
                var index = new Dictionary<object, object>();
                foreach (var c in children) { var k = Norm(pk.GetValue(c)); if (k != null) index.TryAdd(k, c); }
                foreach (var p in parents) { var k = Norm(fk.GetValue(p)); step.Prop.SetValue(p, k != null && index.TryGetValue(k, out var c) ? c : null); }
                break;
            }
            case NavigateType.ManyToMany:
            {
                var mi = EntityMaintenance.Get(nav.GetMappingType());
                var aId = Need(mi, nav.GetMappingAId()); var bId = Need(mi, nav.GetMappingBId());
                var ppk = Need(pi, null); var cpk = Need(ci, null);
                var byId = new Dictionary<object, object>();
                foreach (var c in children) { var k = Norm(cpk.GetValue(c)); if (k != null) byId.TryAdd(k, c); }
                var links = cx.Table(mi.Type).GroupBy(m => Norm(aId.GetValue(m)) ?? DBNull.Value).ToDictionary(g => g.Key, g => g.Select(m => Norm(bId.GetValue(m))).ToList());
                foreach (var p in parents)
                {
                    var k = Norm(ppk.GetValue(p)) ?? DBNull.Value;
                    SetList(p, step.Prop, childType, links.TryGetValue(k, out var ids) ? ids.Where(i => i != null && byId.ContainsKey(i)).Select(i => byId[i]) : Enumerable.Empty<object>());
                }
                break;
            }
            default:
            {
                var cfk = Need(ci, nav.GetName()); var ppk = Need(pi, nav.GetName2());
                var groups = children.GroupBy(c => Norm(cfk.GetValue(c)) ?? DBNull.Value).ToDictionary(g => g.Key, g => g.ToList());
                foreach (var p in parents)
                {
                    var k = Norm(ppk.GetValue(p)) ?? DBNull.Value;
                    var got = k is not DBNull && groups.TryGetValue(k, out var l) ? l : new List<object>();
                    if (elem == null) step.Prop.SetValue(p, got.FirstOrDefault());
                    else SetList(p, step.Prop, childType, got);
                }
                break;
            }
        }
    }

    internal static void SetList(object parent, PropertyInfo prop, Type elem, IEnumerable<object> items)
    {
        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem))!;
        foreach (var i in items) list.Add(i);
        if (prop.PropertyType.IsArray) { var a = Array.CreateInstance(elem, list.Count); list.CopyTo(a, 0); prop.SetValue(parent, a); }
        else prop.SetValue(parent, list);
    }

    /// <summary>Navigation properties that the query's expressions read are filled before they are evaluated.</summary>
    internal static void Auto(ExecCtx cx, QState s, List<object[]> rows)
    {
        // Navigation properties read by the query's expressions are filled first and then tested
        // in memory, whereas SqlSugar turns navigations in conditions into SQL subqueries.
        var fns = s.Wheres.Concat(s.Groups).Concat(s.Havings).Concat(s.Orders.Select(o => o.Key)).Append(s.Select).Where(f => f?.Expr != null);
        foreach (var f in fns)
            foreach (var (slot, path) in NavFinder.Find(f))
                if (slot < s.Types.Count) Include(cx, rows.Select(r => r[slot]).Where(o => o != null).Distinct(ReferenceEqualityComparer.Instance).ToList(), s.Types[slot], new() { path }, false, null);
    }

    sealed class NavFinder : ExpressionVisitor
    {
        // a lambda parameter stands for a row slot, or (x => ..) for the items of a navigation path of one
        readonly Dictionary<ParameterExpression, (int Slot, List<NavStep> Prefix)> slots = new();
        readonly List<(int, List<NavStep>)> found = new();
        internal static List<(int, List<NavStep>)> Find(Fn f)
        {
            var v = new NavFinder();
            for (int i = 0; i < f.Expr.Parameters.Count; i++) v.slots[f.Expr.Parameters[i]] = (f.Slots?[i] ?? i, new());
            v.Visit(f.Expr.Body);
            return v.found;
        }
        /// <summary>The slot and navigation steps of a member chain on a known parameter (null when it is not one).</summary>
        (int Slot, List<NavStep> Steps, bool AllNav)? Chain(Expression node)
        {
            var chain = new List<MemberExpression>();
            Expression x = node;
            while (x is MemberExpression m) { chain.Insert(0, m); x = m.Expression; }
            while (x is UnaryExpression { NodeType: ExpressionType.Convert } u) x = u.Operand;
            if (x is not ParameterExpression p || !slots.TryGetValue(p, out var s)) return null;
            var steps = chain.TakeWhile(m => m.Member is PropertyInfo pi && pi.IsDefined(typeof(Navigate), true))
                .Select(m => new NavStep { Prop = (PropertyInfo)m.Member }).ToList();
            return (s.Slot, s.Prefix.Concat(steps).ToList(), steps.Count == chain.Count);
        }
        protected override Expression VisitMember(MemberExpression node)
        {
            if (Chain(node) is not { } c) return base.VisitMember(node);
            if (c.Steps.Count > 0) found.Add((c.Slot, c.Steps));
            return node;
        }
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            // nav.List.Select(d => d.Nav2): the lambda's navigations continue the list's path
            if (node.Method.DeclaringType == typeof(Enumerable) && node.Arguments.Count > 0 && Chain(node.Arguments[0]) is { AllNav: true } c && c.Steps.Count > 0)
                foreach (var l in node.Arguments.Skip(1).OfType<LambdaExpression>().Where(l => l.Parameters.Count == 1))
                    slots[l.Parameters[0]] = (c.Slot, c.Steps);
            return base.VisitMethodCall(node);
        }
    }
}

/// <summary>Reading and writing members by name (entities, DTOs, dictionaries), for name-based mapping.</summary>
internal static class Members
{
    static readonly ConcurrentDictionary<(Type, string), PropertyInfo> props = new();
    internal static PropertyInfo Prop(Type t, string name) => props.GetOrAdd((t, name), k =>
        k.Item1.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0)
            .FirstOrDefault(p => p.Name.Equals(k.Item2, StringComparison.OrdinalIgnoreCase))
        ?? (EntityMaintenance.Get(k.Item1).ByDbName.TryGetValue(k.Item2, out var c) ? c.PropertyInfo : null)
        ?? k.Item1.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0)
            .FirstOrDefault(p => p.Name.Equals(k.Item2.Replace("_", ""), StringComparison.OrdinalIgnoreCase)));
    internal static bool Has(Type t, string name) => typeof(IDictionary<string, object>).IsAssignableFrom(t) || Prop(t, name) != null;
    internal static object Get(object o, string name)
    {
        if (o == null) return null;
        if (o is IDictionary<string, object> d) return d.TryGetValue(name, out var v) ? v : d.FirstOrDefault(kv => kv.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;
        return Prop(o.GetType(), name)?.GetValue(o);
    }
    internal static string Strip(string name)
    {
        name = name.Trim();
        var dot = name.LastIndexOf('.');
        if (dot >= 0) name = name[(dot + 1)..];
        return name.Trim('[', ']', '"', '`', ' ');
    }
    /// <summary>The row slot whose type has the member.</summary>
    internal static int Slot(List<Type> types, string name)
    {
        for (int i = 0; i < types.Count; i++) if (Has(types[i], name)) return i;
        return 0;
    }
    /// <summary>A projection that fills TResult's members by name from the row's slots.</summary>
    internal static RowFn MapByName(List<Type> types, Type result, IEnumerable<string> skip = null)
    {
        if (types.Count == 1 && result.IsAssignableFrom(types[0])) return (r, g) => r[0];
        if (DbValue.IsSimple(result)) return (r, g) => DbValue.To(r[0], result);
        if (typeof(IDictionary<string, object>).IsAssignableFrom(result))
        {
            // a dictionary row holds every column of the tables, keyed by column name (the first table's wins)
            var cols = types.SelectMany((t, i) => EntityMaintenance.Get(t).DbColumns.Select(c => (Col: c, Slot: i)))
                .DistinctBy(m => m.Col.DbColumnName, StringComparer.OrdinalIgnoreCase).ToList();
            return (r, g) =>
            {
                var d = result.IsInterface ? new Dictionary<string, object>() : (IDictionary<string, object>)Activator.CreateInstance(result);
                foreach (var (c, slot) in cols) d[c.DbColumnName] = r[slot] == null ? null : c.GetValue(r[slot]);
                return d;
            };
        }
        var info = EntityMaintenance.Get(result);
        var skipSet = new HashSet<string>(skip ?? Enumerable.Empty<string>());
        var maps = info.Columns.Where(c => c.PropertyInfo.CanWrite && !skipSet.Contains(c.PropertyName))
            .Select(c => (Col: c, Slot: Enumerable.Range(0, types.Count).Cast<int?>().FirstOrDefault(i => Prop(types[i!.Value], c.PropertyName) != null)))
            .Where(m => m.Slot != null).ToList();
        return (r, g) =>
        {
            var o = info.Create();
            foreach (var (c, slot) in maps) { var v = Get(r[slot!.Value], c.PropertyName); if (v != null) c.Set(o, v); }
            return o;
        };
    }
    /// <summary>Fills the members of an existing object that an expression left unset.</summary>
    internal static void Fill(object target, object[] row, List<Type> types, HashSet<string> set)
    {
        if (target == null) return;
        foreach (var c in EntityMaintenance.Get(target.GetType()).Columns.Where(c => !set.Contains(c.PropertyName) && c.PropertyInfo.CanWrite))
            for (int i = 0; i < types.Count; i++)
                if (row[i] != null && Prop(types[i], c.PropertyName) != null) { var v = Get(row[i], c.PropertyName); if (v != null) c.Set(target, v); break; }
    }
    /// <summary>An anonymous object as a dictionary row (ExpandoObject) keyed by member name; other values as they are.</summary>
    internal static object ToRow(object o)
    {
        if (o == null || !o.GetType().Name.Contains("AnonymousType")) return o;
        IDictionary<string, object> d = new System.Dynamic.ExpandoObject();
        foreach (var p in o.GetType().GetProperties()) d[p.Name] = p.GetValue(o);
        return d;
    }
    /// <summary>A row function reading a member named in a SQL-like fragment ("t.Name").</summary>
    internal static RowFn ByName(List<Type> types, string name)
    {
        name = Strip(name);
        var slot = Slot(types, name);
        return (r, g) => Get(r[slot], name);
    }
}

internal static class Rows
{
    /// <summary>The type a query's select builds (through merged tables), unwrapping a cast to object.</summary>
    internal static Type ProjectedType(QState s)
    {
        for (; s != null; s = s.Source?.Target as QState)
            if (s.Select?.Expr?.Body is { } body)
                return body is UnaryExpression { NodeType: ExpressionType.Convert } u ? u.Operand.Type : body.Type;
        return null;
    }

    internal static System.Data.DataTable ToDataTable(List<object> items, Type type)
    {
        if (items.FirstOrDefault() is IDictionary<string, object> first)
        {
            var names = first.Keys.ToArray();
            return SqlSugarProvider.ToTable(names, items.Select(i => names.Select(n => ((IDictionary<string, object>)i).TryGetValue(n, out var v) ? v : null).ToArray()).ToList());
        }
        if (type == typeof(object) && items.Count > 0) type = items[0].GetType();
        var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0 && DbValue.IsSimple(p.PropertyType)).ToList();
        var dt = new System.Data.DataTable();
        foreach (var p in props) dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
        foreach (var i in items) dt.Rows.Add(props.Select(p => p.GetValue(i) ?? DBNull.Value).ToArray());
        return dt;
    }
}

/// <summary>A SQL condition on the aliases of a joined query ("m.Number like @No"): SQLite evaluates it for each joined row,
/// with each alias.column read from the row's object of that slot.</summary>
internal static class SqlRowFilter
{
    [ThreadStatic] static Microsoft.Data.Sqlite.SqliteConnection conn;
    [ThreadStatic] static Dictionary<string, Microsoft.Data.Sqlite.SqliteCommand> commands;
    static readonly System.Text.RegularExpressions.Regex Ref =
        new(@"'(?:[^']|'')*'|(?<![\w.@$:])(\w+)\.(""[^""]+""|\[[^\]]+\]|`[^`]+`|\w+)", System.Text.RegularExpressions.RegexOptions.Compiled);

    internal static Fn Make(string where, List<SugarParameter> pars, string[] aliases)
    {
        var refs = new List<(int Slot, string Col)>();
        var body = Ref.Replace(where, m =>
        {
            if (!m.Groups[1].Success) return m.Value;
            var slot = Array.FindIndex(aliases, a => a.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
            if (slot < 0) return m.Value;
            refs.Add((slot, Members.Strip(m.Groups[2].Value)));
            return "@__r" + (refs.Count - 1);
        });
        var sql = "SELECT CASE WHEN (" + body + ") THEN 1 ELSE 0 END";
        var given = pars.Select(p => (Name: p.ParameterName.StartsWith('@') || p.ParameterName.StartsWith(':') || p.ParameterName.StartsWith('$') ? p.ParameterName : "@" + p.ParameterName,
            Value: DbValue.ToDb(p.Value))).ToList();
        return new Fn((r, g) =>
        {
            if (conn == null) { conn = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=:memory:"); conn.Open(); commands = new(); }
            if (!commands.TryGetValue(sql, out var cmd))
            {
                commands[sql] = cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                foreach (var (name, value) in given) if (!cmd.Parameters.Contains(name)) cmd.Parameters.AddWithValue(name, value);
                for (int i = 0; i < refs.Count; i++) cmd.Parameters.AddWithValue("@__r" + i, DBNull.Value);
            }
            else foreach (var (name, value) in given) cmd.Parameters[name].Value = value;
            for (int i = 0; i < refs.Count; i++) cmd.Parameters["@__r" + i].Value = DbValue.ToDb(Members.Get(r[refs[i].Slot], refs[i].Col));
            return Convert.ToInt64(cmd.ExecuteScalar()) == 1;
        });
    }
}

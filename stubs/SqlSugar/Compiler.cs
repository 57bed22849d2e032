// Stand-in for SqlSugar: turns the callers' lambda expressions into compiled delegates over rows of objects (one slot a table),
// null-safe like SQL (a missing joined row reads as NULL), with SqlFunc aggregates evaluated over the rows of a group.
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar;

/// <summary>A compiled expression: row = one object per table slot, grp = the rows of the current group (or null).</summary>
internal delegate object RowFn(object[] row, List<object[]> grp);

internal static class Compiler
{
    internal static readonly ParameterExpression Row = Expression.Parameter(typeof(object[]), "row");
    internal static readonly ParameterExpression Grp = Expression.Parameter(typeof(List<object[]>), "grp");
    static readonly MethodInfo AggCall = typeof(Agg).GetMethod(nameof(Agg.Run), BindingFlags.Static | BindingFlags.NonPublic)!;

    /// <summary>Compiles a lambda whose i-th parameter reads slot slots[i] (default i) of the row.</summary>
    internal static RowFn Compile(LambdaExpression lambda, int[] slots = null)
    {
        var body = Bind(lambda, slots);
        var f = Expression.Lambda<Func<object[], List<object[]>, object>>(Expression.Convert(body, typeof(object)), Row, Grp).Compile();
        return (r, g) => f(r, g);
    }

    internal static Func<object, bool> Predicate(LambdaExpression lambda)
    {
        var f = Compile(lambda);
        return o => f(new[] { o }, null) is true;
    }

    /// <summary>The body of the lambda rewritten over the row parameter.</summary>
    internal static Expression Bind(LambdaExpression lambda, int[] slots = null)
    {
        var map = new Dictionary<ParameterExpression, Expression>();
        for (int i = 0; i < lambda.Parameters.Count; i++)
        {
            var p = lambda.Parameters[i];
            map[p] = Expression.Convert(Expression.ArrayIndex(Row, Expression.Constant(slots?[i] ?? i)), p.Type);
        }
        return new Rewriter(map).Visit(lambda.Body);
    }

    internal static bool HasAggregate(LambdaExpression e) => e != null && new AggFinder().Find(e.Body);

    static bool IsAggregate(MethodInfo m) => m.DeclaringType == typeof(SqlFunc) && m.Name.StartsWith("Aggregate");

    sealed class AggFinder : ExpressionVisitor
    {
        bool found;
        public bool Find(Expression e) { Visit(e); return found; }
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (IsAggregate(node.Method)) { found = true; return node; }
            return base.VisitMethodCall(node);
        }
        protected override Expression VisitLambda<T>(Expression<T> node) => node;
    }

    sealed class Rewriter(Dictionary<ParameterExpression, Expression> map) : ExpressionVisitor
    {
        protected override Expression VisitParameter(ParameterExpression node) => map.TryGetValue(node, out var e) ? e : node;

        static bool Nullable(Expression e) => (!e.Type.IsValueType || System.Nullable.GetUnderlyingType(e.Type) != null) && e is not ConstantExpression;

        static Expression Guard(Expression inst, Func<Expression, Expression> access, Type type)
        {
            if (!Nullable(inst)) return access(inst);
            if (inst is ParameterExpression || inst is UnaryExpression { Operand: BinaryExpression { NodeType: ExpressionType.ArrayIndex } })
                return Expression.Condition(Expression.Equal(inst, Expression.Constant(null, inst.Type)), Expression.Default(type), access(inst));
            var tmp = Expression.Variable(inst.Type);
            return Expression.Block(type, new[] { tmp }, Expression.Assign(tmp, inst),
                Expression.Condition(Expression.Equal(tmp, Expression.Constant(null, inst.Type)), Expression.Default(type), access(tmp)));
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression == null) return node;
            var inst = Visit(node.Expression);
            if (inst is ConstantExpression || inst is MemberExpression { Expression: ConstantExpression }) return node.Update(inst);
            if (System.Nullable.GetUnderlyingType(inst.Type) != null)
            {
                if (node.Member.Name == "Value") return Expression.Call(inst, inst.Type.GetMethod("GetValueOrDefault", Type.EmptyTypes)!);
                return node.Update(inst);
            }
            return Guard(inst, i => Expression.MakeMemberAccess(i, node.Member), node.Type);
        }

        // a whole joined row set as a member is filled from its columns, as SqlSugar does: a missing row gives an object of defaults
        protected override MemberAssignment VisitMemberAssignment(MemberAssignment node)
        {
            var e = Visit(node.Expression);
            if (node.Expression is ParameterExpression && e != node.Expression && e.Type.IsClass && e.Type.GetConstructor(Type.EmptyTypes) != null)
                e = Expression.Coalesce(e, Expression.New(e.Type));
            return node.Update(e);
        }

        int depth; // > 0 inside a nested lambda (e.g. a sub-query's Select): its aggregates are the sub-query's own
        protected override Expression VisitLambda<T>(Expression<T> node) { depth++; try { return base.VisitLambda(node); } finally { depth--; } }

        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            if (depth == 0 && IsAggregate(node.Method))
            {
                // the argument is compiled on its own and evaluated over the rows of the group
                var arg = node.Arguments.Count > 0 ? Visit(node.Arguments[0]) : Expression.Constant(1);
                var f = Expression.Lambda<Func<object[], object>>(Expression.Convert(arg, typeof(object)), Row).Compile();
                return Expression.Convert(Expression.Call(AggCall, Expression.Constant(node.Method.Name), Grp, Expression.Constant(f),
                    Expression.Constant(node.Type)), node.Type);
            }
            if (node.Object == null && node.Method.DeclaringType == typeof(Enumerable) && node.Arguments.Count > 0
                && node.Method.GetParameters()[0].ParameterType is { IsGenericType: true } p0 && p0.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                // a list read from a missing row (a navigation of a left-joined NULL) reads as empty, as in SQL
                var a = node.Arguments.Select(Visit).ToList();
                if (!(a[0] is ConstantExpression || a[0] is MemberExpression { Expression: ConstantExpression }) && !a[0].Type.IsValueType)
                    a[0] = Expression.Coalesce(Expression.Convert(a[0], p0), Expression.Call(typeof(Enumerable), nameof(Enumerable.Empty), p0.GetGenericArguments()));
                return node.Update(null, a);
            }
            if (node.Object == null || node.Method.ReturnType == typeof(void)) return base.VisitMethodCall(node);
            var inst = Visit(node.Object);
            var args = node.Arguments.Select(Visit).ToList();
            if (inst is ConstantExpression || inst is MemberExpression { Expression: ConstantExpression } || inst.Type.IsValueType && System.Nullable.GetUnderlyingType(inst.Type) == null)
                return node.Update(inst, args);
            if (System.Nullable.GetUnderlyingType(inst.Type) != null)
            {
                if (node.Method.Name == "GetValueOrDefault" || node.Method.DeclaringType == inst.Type && node.Method.Name != "ToString") return node.Update(inst, args);
            }
            if (node.Method.DeclaringType == typeof(string) && node.Method.Name is "Contains" or "StartsWith" or "EndsWith" && args[0].Type == typeof(string))
                // LIKE with a NULL pattern matches nothing, as in SQL
                return Guard(inst, i => Expression.Condition(Expression.Equal(args[0], Expression.Constant(null, typeof(string))),
                    Expression.Default(node.Type), Expression.Call(i, node.Method, args)), node.Type);
            return Guard(inst, i => Expression.Call(i, node.Method, args), node.Type);
        }
    }
}

/// <summary>SqlFunc.AggregateXxx over the rows of a group.</summary>
internal static class Agg
{
    internal static object Run(string name, List<object[]> grp, Func<object[], object> f, Type type)
    {
        var vals = (grp ?? new List<object[]>()).Select(f).Where(v => v != null).ToList();
        object r;
        switch (name)
        {
            case "AggregateCount": return DbValue.To(vals.Count, type);
            case "AggregateDistinctCount": return DbValue.To(vals.Distinct().Count(), type);
            // When a group holds no non-null value, this gives zero. The SUM that SqlSugar writes
            // gives NULL in SQL instead. For example, a group whose two rows both read null yields
            // 0 here, converted to the target type.
            case "AggregateSum": r = vals.Count == 0 ? (object)0m : vals.Sum(v => Convert.ToDecimal(v is Enum ? Convert.ToInt64(v) : v)); break;
            case "AggregateAvg": r = vals.Count == 0 ? null : vals.Average(v => Convert.ToDecimal(v is Enum ? Convert.ToInt64(v) : v)); break;
            case "AggregateMax": r = vals.Count == 0 ? null : vals.Max(Sorting.Comparer); break;
            case "AggregateMin": r = vals.Count == 0 ? null : vals.Min(Sorting.Comparer); break;
            case "AggregateList":
                var list = (System.Collections.IList)Activator.CreateInstance(type)!;
                var elem = Nav.ElementType(type) ?? typeof(object);
                foreach (var v in vals) list.Add(DbValue.To(v, elem));
                return list;
            default: throw new NotSupportedException("SqlFunc." + name);
        }
        return DbValue.To(r, type);
    }
}

/// <summary>Ordering like SQL: NULL first, numbers by value, text ordinal.</summary>
internal static class Sorting
{
    internal static readonly IComparer<object> Comparer = Comparer<object>.Create(Compare);
    internal static int Compare(object a, object b)
    {
        if (a == null || a is DBNull) return b == null || b is DBNull ? 0 : -1;
        if (b == null || b is DBNull) return 1;
        if (a is string sa && b is string sb) return string.CompareOrdinal(sa, sb);
        if (a.GetType() == b.GetType() && a is IComparable ca) return ca.CompareTo(b);
        if (IsNum(a) && IsNum(b)) return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
        return string.CompareOrdinal(Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture), Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture));
    }
    static bool IsNum(object o) => o is Enum || o is bool || o.GetType().IsPrimitive || o is decimal;
}

/// <summary>Equality by value: simple values and anonymous types by Equals, other objects by their public properties.</summary>
internal sealed class ValueComparer : IEqualityComparer<object>
{
    internal static readonly ValueComparer Instance = new();
    static readonly ConcurrentDictionary<Type, Func<object, object>[]> getters = new();
    static Func<object, object>[] Getters(Type t) => getters.GetOrAdd(t, x => x.GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => p.GetIndexParameters().Length == 0 && DbValue.IsSimple(p.PropertyType)).Select(p => (Func<object, object>)p.GetValue).ToArray());
    static bool ByValue(object o) => o == null || DbValue.IsSimple(o.GetType()) || o.GetType().Name.Contains("AnonymousType") || (o is System.Collections.IStructuralEquatable && o is not object[]);
    public new bool Equals(object a, object b)
    {
        if (ByValue(a) || ByValue(b)) return object.Equals(a, b);
        if (a is object[] xa && b is object[] xb) return xa.Length == xb.Length && xa.Zip(xb).All(p => Equals(p.First, p.Second));
        if (a is IDictionary<string, object> da && b is IDictionary<string, object> db)
            return da.Count == db.Count && da.All(kv => db.TryGetValue(kv.Key, out var v) && object.Equals(kv.Value, v));
        if (a.GetType() != b.GetType()) return false;
        return Getters(a.GetType()).All(g => object.Equals(g(a), g(b)));
    }
    public int GetHashCode(object o)
    {
        if (ByValue(o)) return o?.GetHashCode() ?? 0;
        var h = new HashCode();
        if (o is object[] xs) foreach (var x in xs) h.Add(GetHashCode(x));
        else if (o is IDictionary<string, object> d) foreach (var kv in d) h.Add(kv.Value);
        else foreach (var g in Getters(o.GetType())) h.Add(g(o));
        return h.ToHashCode();
    }
}

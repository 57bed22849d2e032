// Stand-in for SqlSugar: simple conditions of a query (column compared with a value, IN lists, text tests) are also sent to
// SQLite when a table is loaded, so that only candidate rows are read; the full condition is still evaluated in memory.
using System.Collections;
using System.Linq.Expressions;

namespace SqlSugar;

internal static class Pushdown
{
    /// <summary>SQL for the conjuncts of the lambda that test only the table read by parameter `param`; null when none.</summary>
    internal static string Sql(LambdaExpression lambda, ParameterExpression param, EntityInfo e, List<SugarParameter> pars)
    {
        var parts = new List<string>();
        void Walk(Expression x)
        {
            if (x.NodeType == ExpressionType.AndAlso) { Walk(((BinaryExpression)x).Left); Walk(((BinaryExpression)x).Right); return; }
            var uses = Params.Of(x);
            if (uses.Count != 1 || !uses.Contains(param)) return;
            try { if (One(x, param, e, pars) is { } s) parts.Add(s); } catch { }
        }
        Walk(lambda.Body);
        return parts.Count == 0 ? null : string.Join(" AND ", parts);
    }

    static Expression Strip(Expression x)
    {
        while (x is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } u
               && (u.Type == typeof(object) || Nullable.GetUnderlyingType(u.Type) != null || u.Operand.Type.IsEnum || Nullable.GetUnderlyingType(u.Operand.Type) != null || IsNumeric(u.Type) && IsNumeric(u.Operand.Type)))
            x = u.Operand;
        return x;
    }
    static bool IsNumeric(Type t) { t = Nullable.GetUnderlyingType(t) ?? t; return t.IsPrimitive && t != typeof(bool) && t != typeof(char) || t == typeof(decimal) || t.IsEnum; }

    static EntityColumnInfo Column(Expression x, ParameterExpression param, EntityInfo e) =>
        Strip(x) is MemberExpression { Expression: var inst } m && Strip(inst) == param && e.Column(m.Member.Name) is { } c
            && e.DbColumns.Contains(c) && !c.IsJson && c.PropertyName == m.Member.Name ? c : null;

    static bool Value(Expression x, ParameterExpression param, out object v)
    {
        v = null;
        if (Params.Of(x).Count > 0) return false;
        v = x is ConstantExpression c ? c.Value : Expression.Lambda<Func<object>>(Expression.Convert(x, typeof(object))).Compile()();
        return true;
    }

    static string P(List<SugarParameter> pars, object v) { var n = "@__w" + pars.Count; pars.Add(new SugarParameter(n, v)); return n; }

    static string One(Expression x, ParameterExpression param, EntityInfo e, List<SugarParameter> pars)
    {
        x = Strip(x);
        if (x is BinaryExpression b && b.NodeType is ExpressionType.Equal or ExpressionType.NotEqual or ExpressionType.GreaterThan
            or ExpressionType.GreaterThanOrEqual or ExpressionType.LessThan or ExpressionType.LessThanOrEqual)
        {
            var (l, r, t) = (b.Left, b.Right, b.NodeType);
            var col = Column(l, param, e);
            if (col == null)
            {
                col = Column(r, param, e); (l, r) = (r, l);
                t = t switch { ExpressionType.GreaterThan => ExpressionType.LessThan, ExpressionType.LessThan => ExpressionType.GreaterThan,
                    ExpressionType.GreaterThanOrEqual => ExpressionType.LessThanOrEqual, ExpressionType.LessThanOrEqual => ExpressionType.GreaterThanOrEqual, _ => t };
            }
            if (col == null || !Value(r, param, out var v)) return null;
            var name = SqlSugarProvider.Q(col.DbColumnName);
            if (v == null) return t switch { ExpressionType.Equal => $"{name} IS NULL", ExpressionType.NotEqual => $"{name} IS NOT NULL", _ => "0" };
            v = DbValue.ToDb(v);
            if (!Comparable(col, v)) return null;
            return t switch
            {
                ExpressionType.Equal => $"{name} = {P(pars, v)}",
                ExpressionType.NotEqual => $"({name} <> {P(pars, v)} OR {name} IS NULL)",
                ExpressionType.GreaterThan => $"{name} > {P(pars, v)}",
                ExpressionType.GreaterThanOrEqual => $"{name} >= {P(pars, v)}",
                ExpressionType.LessThan => $"{name} < {P(pars, v)}",
                _ => $"{name} <= {P(pars, v)}",
            };
        }
        if (x is MethodCallExpression m)
        {
            // list.Contains(x.Col) / Enumerable.Contains(list, x.Col)
            if (m.Method.Name == "Contains" && (m.Object == null ? m.Arguments.Count == 2 : m.Arguments.Count == 1) && m.Object?.Type != typeof(string))
            {
                var listExpr = m.Object ?? m.Arguments[0];
                var col = Column(m.Object == null ? m.Arguments[1] : m.Arguments[0], param, e);
                if (col == null || !Value(StripSpan(listExpr), param, out var lv) || lv is not IEnumerable items) return null;
                var vals = items.Cast<object>().Where(i => i != null).Select(i => DbValue.ToDb(i)).Distinct().ToList();
                if (vals.Count > 900 || vals.Any(v => !Comparable(col, v))) return null;
                return vals.Count == 0 ? "0" : $"{SqlSugarProvider.Q(col.DbColumnName)} IN ({string.Join(",", vals.Select(v => P(pars, v)))})";
            }
            if (m.Object != null && m.Object.Type == typeof(string) && m.Arguments.Count == 1 && m.Method.Name is "Contains" or "StartsWith" or "EndsWith"
                && Column(m.Object, param, e) is { } sc && sc.UnderType == typeof(string) && Value(m.Arguments[0], param, out var sv) && sv is string s)
            {
                var name = SqlSugarProvider.Q(sc.DbColumnName);
                return m.Method.Name switch
                {
                    "Contains" => $"instr({name}, {P(pars, s)}) > 0",
                    "StartsWith" => $"substr({name}, 1, {s.Length}) = {P(pars, s)}",
                    _ => $"substr({name}, -{Math.Max(s.Length, 1)}) = {P(pars, s)}",
                };
            }
        }
        // a bool column on its own
        if (x.Type == typeof(bool) && Column(x, param, e) is { } bc) return $"{SqlSugarProvider.Q(bc.DbColumnName)} = 1";
        return null;
    }

    /// <summary>Array.Contains may be bound through an implicit span conversion.</summary>
    static Expression StripSpan(Expression x) =>
        x is MethodCallExpression { Method.Name: "op_Implicit", Arguments.Count: 1 } c ? c.Arguments[0]
        : x is UnaryExpression { NodeType: ExpressionType.Convert, Method: not null } u ? u.Operand : x;

    /// <summary>Only values stored the same way as the column compare alike in SQL and in memory.</summary>
    static bool Comparable(EntityColumnInfo c, object v)
    {
        var t = c.UnderType;
        if (t == typeof(string)) return v is string;
        if (t == typeof(DateTime)) return v is string;
        if (t.IsEnum || t == typeof(bool) || t == typeof(long) || t == typeof(int) || t == typeof(short) || t == typeof(byte)) return v is long or int;
        if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return v is double or long or int;
        if (t == typeof(Guid)) return v is string;
        return false;
    }
}

// Stand-in for SqlSugar: condition/order/select models for queries built from names at run time, evaluated in memory
// over entities or written as SQL for a query on table names (QueryBuilder, AS, AddJoinInfo).
using System.Globalization;

namespace SqlSugar;

public interface IConditionalModel { }

public class ConditionalModel : IConditionalModel
{
    public string FieldName { get; set; }
    public string FieldValue { get; set; }
    public string CSharpTypeName { get; set; }
    public ConditionalType ConditionalType { get; set; }
    public Func<string, object> FieldValueConvertFunc { get; set; }
}

public class ConditionalCollections : IConditionalModel
{
    public List<KeyValuePair<WhereType, ConditionalModel>> ConditionalList { get; set; }
}

public class ConditionalTree : IConditionalModel
{
    public List<KeyValuePair<WhereType, IConditionalModel>> ConditionalList { get; set; }
}

public class OrderByModel
{
    public object FieldName { get; set; }
    public OrderByType OrderByType { get; set; }
}

public class SelectModel
{
    public object FieldName { get; set; }
    public string AsName { get; set; }
}

public interface IFuncModel { }

public class ObjectFuncModel : IFuncModel
{
    public string FuncName { get; set; }
    public List<object> Parameters { get; set; }
    public static ObjectFuncModel Create(string funcName, params object[] parameters) => new() { FuncName = funcName, Parameters = parameters.ToList() };
}

public class JoinQueryInfo
{
    public JoinType JoinType { get; set; }
    public string TableName { get; set; }
    public string ShortName { get; set; }
    public string JoinWhere { get; set; }
    public int JoinIndex { get; set; }
    public Type EntityType { get; set; }
}

public class QueryBuilder
{
    public Dictionary<string, string> AsTables { get; set; } = new();
    public List<JoinQueryInfo> JoinQueryInfos { get; set; } = new();
    public string TableShortName { get; set; }
    public List<SugarParameter> Parameters { get; set; } = new();
    public int? Skip { get; set; }
    public int? Take { get; set; }
    internal QueryBuilder Clone() => new() { AsTables = new(AsTables), JoinQueryInfos = new(JoinQueryInfos), TableShortName = TableShortName, Parameters = new(Parameters), Skip = Skip, Take = Take };
}

internal static class Cond
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static Type TypeOf(string name) => string.IsNullOrEmpty(name) ? null : Type.GetType("System." + name) ?? Type.GetType(name);

    static object Value(ConditionalModel m, string v)
    {
        if (m.FieldValueConvertFunc != null) return m.FieldValueConvertFunc(v);
        var t = TypeOf(m.CSharpTypeName);
        if (v == null || t == null || t == typeof(string)) return v;
        if (v == "" && t != typeof(string)) return null;
        return DbValue.To(v, t);
    }

    static IEnumerable<(WhereType, IConditionalModel)> Items(IConditionalModel m) => m switch
    {
        ConditionalTree t => t.ConditionalList?.Select(kv => (kv.Key, kv.Value)) ?? Enumerable.Empty<(WhereType, IConditionalModel)>(),
        ConditionalCollections c => c.ConditionalList?.Select(kv => (kv.Key, (IConditionalModel)kv.Value)) ?? Enumerable.Empty<(WhereType, IConditionalModel)>(),
        _ => Enumerable.Empty<(WhereType, IConditionalModel)>(),
    };

    /// <summary>In-memory test of the models; members are found by name over the row's slots.</summary>
    internal static Func<object[], bool> Predicate(List<IConditionalModel> models, List<Type> types)
    {
        var parts = models.Where(m => m != null).Select(m => One(m, types)).ToList();
        return r => parts.All(p => p(r));
    }

    static Func<object[], bool> One(IConditionalModel m, List<Type> types)
    {
        if (m is ConditionalModel cm) return Leaf(cm, types);
        // AND binds tighter than OR, as in SQL
        var groups = new List<List<Func<object[], bool>>>();
        foreach (var (w, child) in Items(m))
        {
            if (w == WhereType.Or || groups.Count == 0) groups.Add(new());
            groups[^1].Add(One(child, types));
        }
        if (groups.Count == 0) return _ => true;
        return r => groups.Any(g => g.All(p => p(r)));
    }

    static Func<object[], bool> Leaf(ConditionalModel m, List<Type> types)
    {
        var get = Members.ByName(types, m.FieldName);
        var raw = m.FieldValue;
        var val = m.ConditionalType is ConditionalType.In or ConditionalType.NotIn or ConditionalType.InLike ? null : Value(m, raw);
        var list = (raw ?? "").Split(',').Select(s => Value(m, s)).ToList();
        string S(object o) => o == null ? null : Convert.ToString(o is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : o, Inv);
        int Cmp(object a) => Sorting.Compare(Norm(a, val), val);
        return r =>
        {
            var v = get(r, null);
            switch (m.ConditionalType)
            {
                case ConditionalType.Equal: return v != null && Cmp(v) == 0;
                case ConditionalType.NoEqual: return v != null && Cmp(v) != 0;
                case ConditionalType.GreaterThan: return v != null && val != null && Cmp(v) > 0;
                case ConditionalType.GreaterThanOrEqual: return v != null && val != null && Cmp(v) >= 0;
                case ConditionalType.LessThan: return v != null && val != null && Cmp(v) < 0;
                case ConditionalType.LessThanOrEqual: return v != null && val != null && Cmp(v) <= 0;
                // The pattern is matched as plain text here, so a % or _ inside FieldValue matches
                // only itself. In the LIKE that SqlSugar sends to the database, those characters
                // act as wildcards. The same holds for NoLike, LikeLeft, LikeRight and InLike
                // below.
                case ConditionalType.Like: return S(v)?.Contains(raw ?? "") == true;
                case ConditionalType.NoLike: return v != null && S(v).Contains(raw ?? "") == false;
                case ConditionalType.LikeLeft: return S(v)?.StartsWith(raw ?? "") == true;
                case ConditionalType.LikeRight: return S(v)?.EndsWith(raw ?? "") == true;
                case ConditionalType.In: return v != null && list.Any(x => Sorting.Compare(Norm(v, x), x) == 0);
                case ConditionalType.NotIn: return v != null && !list.Any(x => Sorting.Compare(Norm(v, x), x) == 0);
                case ConditionalType.InLike: return v != null && list.Any(x => S(v).Contains(S(x)));
                case ConditionalType.EqualNull: return raw == null ? v == null : v != null && Cmp(v) == 0;
                case ConditionalType.IsNot: return raw == null ? v != null : v == null || Cmp(v) != 0;
                case ConditionalType.IsNullOrEmpty: return v == null || S(v) == "";
                case ConditionalType.Range: return list.Count == 2 && v != null && Sorting.Compare(Norm(v, list[0]), list[0]) >= 0 && Sorting.Compare(Norm(v, list[1]), list[1]) <= 0;
            }
            return false;
        };
    }

    /// <summary>A member value in the type of the value it is compared with.</summary>
    static object Norm(object v, object like)
    {
        if (v == null || like == null || v.GetType() == like.GetType()) return v;
        if (like is string) return v is Enum ? Convert.ToInt64(v).ToString(Inv) : v is bool b ? (b ? "true" : "false") : Convert.ToString(v, Inv);
        try { return DbValue.To(v, like.GetType()); } catch { return v; }
    }

    /// <summary>The models as a SQL condition with parameters.</summary>
    internal static string Sql(List<IConditionalModel> models, List<SugarParameter> pars)
    {
        var parts = models.Where(m => m != null).Select(m => SqlOne(m, pars)).Where(s => !string.IsNullOrEmpty(s)).ToList();
        return string.Join(" AND ", parts.Select(p => "(" + p + ")"));
    }

    static string SqlOne(IConditionalModel m, List<SugarParameter> pars)
    {
        if (m is ConditionalModel cm) return SqlLeaf(cm, pars);
        var sb = new System.Text.StringBuilder();
        foreach (var (w, child) in Items(m))
        {
            var s = SqlOne(child, pars);
            if (string.IsNullOrEmpty(s)) continue;
            if (sb.Length > 0) sb.Append(w == WhereType.Or ? " OR " : " AND ");
            sb.Append('(').Append(s).Append(')');
        }
        return sb.ToString();
    }

    static string SqlLeaf(ConditionalModel m, List<SugarParameter> pars)
    {
        string P(object v) { var n = "@cm" + pars.Count; pars.Add(new SugarParameter(n, v)); return n; }
        var f = m.FieldName; var raw = m.FieldValue;
        string In() => "(" + string.Join(",", (raw ?? "").Split(',').Select(s => P(Value(m, s)))) + ")";
        return m.ConditionalType switch
        {
            ConditionalType.Equal => $"{f} = {P(Value(m, raw))}",
            ConditionalType.NoEqual => $"{f} <> {P(Value(m, raw))}",
            ConditionalType.GreaterThan => $"{f} > {P(Value(m, raw))}",
            ConditionalType.GreaterThanOrEqual => $"{f} >= {P(Value(m, raw))}",
            ConditionalType.LessThan => $"{f} < {P(Value(m, raw))}",
            ConditionalType.LessThanOrEqual => $"{f} <= {P(Value(m, raw))}",
            ConditionalType.Like => $"{f} LIKE {P("%" + raw + "%")}",
            ConditionalType.NoLike => $"{f} NOT LIKE {P("%" + raw + "%")}",
            ConditionalType.LikeLeft => $"{f} LIKE {P(raw + "%")}",
            ConditionalType.LikeRight => $"{f} LIKE {P("%" + raw)}",
            ConditionalType.In => $"{f} IN {In()}",
            ConditionalType.NotIn => $"{f} NOT IN {In()}",
            ConditionalType.InLike => "(" + string.Join(" OR ", (raw ?? "").Split(',').Select(s => $"{f} LIKE {P("%" + s + "%")}")) + ")",
            ConditionalType.EqualNull => raw == null ? $"{f} IS NULL" : $"{f} = {P(Value(m, raw))}",
            ConditionalType.IsNot => raw == null ? $"{f} IS NOT NULL" : $"{f} <> {P(Value(m, raw))}",
            ConditionalType.IsNullOrEmpty => $"({f} IS NULL OR {f} = '')",
            ConditionalType.Range => $"{f} BETWEEN {P(Value(m, raw?.Split(',')[0]))} AND {P(Value(m, raw?.Split(',').ElementAtOrDefault(1)))}",
            _ => throw new NotSupportedException(m.ConditionalType.ToString()),
        };
    }

    /// <summary>
    /// IsNull is always written as IFNULL, whatever the database. SqlSugar writes each database's
    /// own form, such as ISNULL on SQL Server.
    /// </summary>
    internal static string Func(object o) => o switch
    {
        ObjectFuncModel { FuncName: "Equals" } f => $"{Func(f.Parameters[0])} = {Func(f.Parameters[1])}",
        ObjectFuncModel { FuncName: "IsNull" } f => $"IFNULL({string.Join(",", f.Parameters.Select(Func))})",
        ObjectFuncModel f => $"{f.FuncName}({string.Join(",", f.Parameters.Select(Func))})",
        _ => Convert.ToString(o, Inv),
    };
}

/// <summary>A query on table names, written as SQL: SELECT .. FROM table alias JOIN .. WHERE .. GROUP BY .. ORDER BY.</summary>
internal sealed class SqlModel
{
    internal List<string> Selects = new(), Wheres = new(), Orders = new(), Groups = new(), Havings = new();
    internal List<SugarParameter> Pars = new();
    internal SqlModel Clone() => new() { Selects = new(Selects), Wheres = new(Wheres), Orders = new(Orders), Groups = new(Groups), Havings = new(Havings), Pars = new(Pars) };

    internal string Text(QState s)
    {
        var root = s.QB.AsTables.FirstOrDefault();
        var sb = new System.Text.StringBuilder("SELECT ");
        sb.Append(Selects.Count == 0 ? "*" : string.Join(", ", Selects));
        sb.Append(" FROM ").Append(SqlSugarProvider.Q(root.Value ?? s.Table)).Append(' ').Append(root.Key ?? s.Alias ?? "");
        foreach (var j in s.QB.JoinQueryInfos)
            sb.Append(j.JoinType switch { JoinType.Inner => " INNER JOIN ", JoinType.Right => " RIGHT JOIN ", JoinType.Full => " FULL JOIN ", _ => " LEFT JOIN " })
              .Append(SqlSugarProvider.Q(j.TableName)).Append(' ').Append(j.ShortName).Append(" ON ").Append(j.JoinWhere);
        if (Wheres.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", Wheres.Select(w => "(" + w + ")")));
        if (Groups.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", Groups));
        if (Havings.Count > 0) sb.Append(" HAVING ").Append(string.Join(" AND ", Havings.Select(w => "(" + w + ")")));
        if (Orders.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(", ", Orders));
        return sb.ToString();
    }

    internal List<object> Run(QState s, ExecCtx cx)
    {
        var (names, rows) = s.Db.Read(Text(s), Pars);
        return SqlSugarProvider.Map(typeof(object), names, rows);
    }
}

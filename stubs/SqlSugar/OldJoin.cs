// Stand-in for SqlSugar: Queryable<T1,T2,..>((a,b,..) => new JoinQueryInfos(type, on, ..)) and ((a,b) => on) as engine joins.
using System.Linq.Expressions;

namespace SqlSugar;

public abstract partial class SugarContext
{
    internal QState OldJoin(LambdaExpression e, params Type[] types)
    {
        var s = new QState(P, types[0]);
        var ps = e.Parameters;
        if (e.Body is NewExpression ne && ne.Type == typeof(JoinQueryInfos))
        {
            for (int i = 0; i + 1 < ne.Arguments.Count; i += 2)
            {
                var kind = (JoinType)Expression.Lambda(ne.Arguments[i]).Compile().DynamicInvoke()!;
                s.Types.Add(types[i / 2 + 1]);
                s.Joins.Add(new JoinDef { Type = types[i / 2 + 1], Kind = kind, On = new Fn(Expression.Lambda(ne.Arguments[i + 1], ps)) });
            }
        }
        else
            for (int k = 1; k < types.Length; k++)
            {
                s.Types.Add(types[k]);
                s.Joins.Add(new JoinDef { Type = types[k], Kind = JoinType.Inner, On = k == types.Length - 1 ? new Fn(e) : null });
            }
        for (int k = s.Types.Count; k < types.Length; k++) { s.Types.Add(types[k]); s.Joins.Add(new JoinDef { Type = types[k], Kind = JoinType.Inner }); }
        return s;
    }
}

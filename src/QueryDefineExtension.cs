/*
 * Turns query conditions and sort entries into DataTable-style filter and sort strings.
 * BuildDataTableFilterStr splits conditions into ungrouped ones and OR groups keyed by OrGroup,
 * and renders each through BuildConditionStr. It joins the parts with And, and each group's
 * members with Or inside parentheses. BuildConditionStr maps each operator to a clause, and
 * QueryValueConvert formats the values that clause uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Furion.Localization;

namespace Lanvirex.Application;

public static class QueryDefineExtension
{
    /// <summary>
    /// 将 DataQuery.QueryCondition  转条件字符串 
    /// </summary>
    /// <param name="conditions"></param>
    /// <returns></returns>
    public static String BuildDataTableFilterStr(this ICollection<QueryCondition> conditions)
    {
        // filters holds single conditions and group lists in the order each first appears, so a
        // group sits where its first member was. Example: A, B(g1), C, D(g1) gives "A And (B Or D)
        // And C".
        List<Object> filters = [];
        Dictionary<String, List<QueryCondition>> orFilterDic = [];
        foreach (QueryCondition condition in conditions)
        {
            if (String.IsNullOrEmpty(condition.OrGroup))
            {
                filters.Add(condition);
                continue;
            }

            // A group's list is added to filters only the first time the group is seen. Later
            // members go into the same list object, which filters already references.
            if (!orFilterDic.ContainsKey(condition.OrGroup))
            {
                orFilterDic[condition.OrGroup] = [];
                filters.Add(orFilterDic[condition.OrGroup]);
            }

            orFilterDic[condition.OrGroup].Add(condition);
        }

        // Blank clauses are dropped before joining, and an empty collection gives an empty string.
        List<String> whereArray = filters.Select(u => u is QueryCondition queryCondition
            ? BuildConditionStr(queryCondition)
            : BuildConditionGroupStr((u as ICollection<QueryCondition>)!)).Where(u => !String.IsNullOrWhiteSpace(u)).ToList();
        return String.Join(" And ", whereArray);
    }

    private static string BuildConditionGroupStr(ICollection<QueryCondition> orFilters)
    {
        if (orFilters.Count == 0)
            return "";
        List<String> orArray = orFilters.Select(BuildConditionStr).ToList();
        return $"({String.Join(" Or ", orArray)})";
    }


    private static String BuildConditionStr(QueryCondition condition)
    {
        String ret;
        String field = condition.FieldName;
        String value;
        String value2 = "";
        // Between needs a two-item IList holding the low and high bounds; any other shape throws
        // ArgumentException before the switch runs. Example: [1, 10] on Price gives "Price >= '1'
        // And Price <= '10'".
        if (DataQueryOp.Between == condition.Op)
        {
            if (condition.Value is IList rangeValue)
            {
                if (rangeValue.Count != 2)
                    throw new ArgumentException(L.Text["操作符为 {0} 时，value IList 的长度需要为2", DataQueryOp.Between]);
                value = QueryValueConvert(rangeValue[0]);
                value2 = QueryValueConvert(rangeValue[1]);
            }
            else
            {
                throw new ArgumentException(L.Text["操作符为 {0} 时，value 值需要为 IList", DataQueryOp.Between]);
            }
        }
        else
        {
            value = QueryValueConvert(condition.Value);
        }

        switch (condition.Op)
        {
            case DataQueryOp.Equals:
                ret = $"{field} = {value}";
                break;
            case DataQueryOp.NotEquals:
                ret = $"{field} <> {value}";
                break;
            case DataQueryOp.Like:
                // Like puts % on both sides of the raw text and doubles single quotes, but skips
                // QueryValueConvert's trimming. A null value gives '%%'.
                ret = $"{field} Like '%{condition.Value?.ToString()?.Replace("'", "''")}%'";
                break;
            case DataQueryOp.NotLike:
                ret = $"{field} Not Like '%{condition.Value?.ToString()?.Replace("'", "''")}%'";
                break;
            case DataQueryOp.GreaterThan:
                ret = $"{field} > {value}";
                break;
            case DataQueryOp.GreaterThanOrEquals:
                ret = $"{field} >= {value}";
                break;
            case DataQueryOp.LessThan:
                ret = $"{field} < {value}";
                break;
            case DataQueryOp.LessThanOrEquals:
                ret = $"{field} <= {value}";
                break;
            case DataQueryOp.In:
            {
                if (condition.Value is ICollection collection)
                {
                    IEnumerable<Object> col = collection.Cast<Object>();
                    // An empty collection becomes 1 = 0, so the clause matches no rows. Otherwise
                    // each item is formatted by QueryValueConvert, e.g. [3, "a"] gives "Id In
                    // ('3', 'a')".
                    ret = collection.Count == 0 ? "1 = 0" : $"{field} In ({String.Join(", ", col.Select(QueryValueConvert))})";
                }
                else
                {
                    // A value that is not an ICollection, a string included, is inserted as is,
                    // without quoting.
                    ret = $"{field} In ({condition.Value})";
                }

                break;
            }
            case DataQueryOp.NotIn:
            {
                if (condition.Value is ICollection collection)
                {
                    IEnumerable<Object> col = collection.Cast<Object>();
                    // An empty NotIn list becomes 1 = 1, which excludes nothing.
                    ret = collection.Count == 0 ? "1 = 1" : $"{field} Not In ({String.Join(", ", col.Select(QueryValueConvert))})";
                }
                else
                {
                    ret = $"{field} Not In ({condition.Value})";
                }

                break;
            }
            case DataQueryOp.IsNull:
                ret = $"{field} Is Null";
                break;
            case DataQueryOp.IsNotNull:
                ret = $"{field} Is Not Null";
                break;
            case DataQueryOp.Between:
                ret = $"{field} >= {value} And {field} <= {value2}";
                break;
            default:
                throw new NotImplementedException($"{nameof(BuildConditionStr)} {nameof(DataQueryOp)}: {condition.Op} not implemented");
        }

        return ret;
    }


    /// <summary>
    /// 对查询值 进行数据转换
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static String QueryValueConvert(Object? value)
    {
        String ret;
        // Dates use their default ToString inside quotes, so the text follows the current culture.
        // Booleans become 1 or 0 without quotes. Everything else, numbers included, is trimmed,
        // has its quotes doubled and is wrapped in quotes, and null gives ''. Example: "O'Brien "
        // gives 'O''Brien'.
        if (value is DateTime dateTime)
        {
            ret = $"'{dateTime}'";
        }
        else if (value is DateTimeOffset offset)
        {
            ret = $"'{offset}'";
        }
        else if (value is Boolean d)
        {
            ret = d ? "1" : "0";
        }
        else
        {
            ret = $"'{value?.ToString()?.Trim().Replace("'", "''") ?? ""}'";
        }

        return ret;
    }

    /// <summary>
    /// 将 排序对象 转 排序字符串 
    /// </summary>
    /// <param name="orderBys"></param>
    /// <returns></returns>
    public static String BuildDataTableSortStr(this ICollection<QueryOrderBy> orderBys)
    {
        // Each entry renders as its field name, a space and the string form of Sort, and entries
        // are joined with commas. An empty collection gives an empty string.
        return String.Join(", ", orderBys.Select(u => $"{u.FieldName} {u.Sort}"));
    }
}

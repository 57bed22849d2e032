/*
 * Builds SQL text for paged barcode bill data queries and runs it through ErpInterface. Query
 * starts from the caller's QueryContent, appends the filter conditions and the id/entry-id pairs
 * with " And ", and then runs two statements built around that text: a count, then one page.
 * BuildCondition groups conditions by OrGroup so that members of one group are joined with Or and
 * the groups and ungrouped conditions are joined with And. Every value becomes literal SQL text
 * through SqlParamConvert, not a bound parameter.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Wise;
using Admin.NET.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes.Erp;
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Model
{
    /// <summary>
    /// Registered under the name "K3Wise" as a transient IBarBillDataQuery, so a new instance is
    /// created per resolution.
    /// </summary>
    [Injection(Named = "K3Wise")]
    public class K3WiseBarBillDataQuery : IBarBillDataQuery, ITransient
    {
        public K3WiseBarBillDataQuery(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
            // GetService returns null when ErpInterface is not registered; Query uses this
            // property without a check.
            ErpInterface = serviceProvider.GetService<ErpInterface>();
        }

        private IServiceProvider ServiceProvider { get; }
        private ErpInterface ErpInterface { get; }

        public SqlSugarPagedList<Dictionary<string, object>> Query(BarBillDataQueryParam param)
        {
            // QueryContent is used as given, and later terms are added as " And ...", so it must
            // be text that can take a trailing And term.
            string sqlCondition = param.QueryContent;
            string tempStr = BuildCondition(param.Conditions);
            sqlCondition += string.IsNullOrWhiteSpace(tempStr) ? "" : " And " + tempStr;

            // Each combo yields "(Id = x And EntryId = y)", or just the one condition whose field
            // name is set; combos with neither are dropped. For example, field names FInterID and
            // FEntryID with combos {1,2} and {3,4} give "(FInterID = '1' And FEntryID = '2') Or
            // (FInterID = '3' And FEntryID = '4')". An empty ComboIds adds no restriction.
            tempStr = string.Join(" Or ", param.ComboIds.Select(u =>
            {
                string idCondition = string.IsNullOrWhiteSpace(param.IdFieldName) ? "" : param.IdFieldName + " = " + SqlParamConvert(u.Id);
                string entryIdCondition = string.IsNullOrWhiteSpace(param.EntryIdFieldName) ? "" : param.EntryIdFieldName + " = " + SqlParamConvert(u.EntryId);
                if (!string.IsNullOrEmpty(idCondition) && !string.IsNullOrEmpty(entryIdCondition))
                {
                    return $"({idCondition} And {entryIdCondition})";
                }
                else if (!string.IsNullOrEmpty(idCondition))
                {
                    return idCondition;
                }
                else if (!string.IsNullOrEmpty(entryIdCondition))
                {
                    return entryIdCondition;
                }
                return "";
            }).Where(u => !string.IsNullOrWhiteSpace(u)));
            // The outer parentheses keep the Or list from binding with the And terms already in
            // sqlCondition.
            tempStr = !string.IsNullOrWhiteSpace(tempStr) ? "(" + tempStr + ")" : "";
            sqlCondition += string.IsNullOrWhiteSpace(tempStr) ? "" : " And " + tempStr;

            // This writes the default "_id" back into the caller's param, so the caller sees the
            // changed OrderBy afterwards.
            if (string.IsNullOrWhiteSpace(param.OrderBy.FieldName))
            {
                param.OrderBy.FieldName = "_id";
            }


            // The count runs as a separate statement before the page query. If it returns no rows,
            // the total is 0.
            int totalCount = Convert.ToInt32(ErpInterface.QueryData(BuildCountSql(sqlCondition)).AsEnumerable().FirstOrDefault()?["_Count"] ?? 0);
            List<Dictionary<string, object>> queryResult = ErpInterface.QueryData(BuildPageSql(sqlCondition, param.OrderBy, param.PageSize, param.Page)).ToDictionary();
            // Rounds up so that a partial last page is counted; for example, 45 rows at PageSize
            // 20 gives 3 pages.
            int totalPage = (int)Math.Ceiling((double)totalCount / param.PageSize);

            return new SqlSugarPagedList<Dictionary<string, object>>()
            {
                Page = param.Page,
                PageSize = param.PageSize,
                Items = queryResult,
                Total = totalCount,
                TotalPages = totalPage,
            };
        }

        /// <summary>
        /// Ungrouped conditions and each OrGroup list go into one mixed list in order of first
        /// appearance. For example, A, B(g1), C, D(g1) becomes "A And (B Or D) And C".
        /// </summary>
        private string BuildCondition(List<QueryCondition> conditions)
        {
            List<object> conditionList = new List<object>();
            Dictionary<string, List<QueryCondition>> orConditionsGroupDict = new Dictionary<string, List<QueryCondition>>();

            foreach (QueryCondition queryCondition in conditions)
            {
                if (string.IsNullOrEmpty(queryCondition.OrGroup))
                {
                    conditionList.Add(queryCondition);
                    continue;
                }
                if (!orConditionsGroupDict.ContainsKey(queryCondition.OrGroup))
                {
                    orConditionsGroupDict[queryCondition.OrGroup] = new List<QueryCondition>();
                    conditionList.Add(orConditionsGroupDict[queryCondition.OrGroup]);
                }
                orConditionsGroupDict[queryCondition.OrGroup].Add(queryCondition);
            }

            // Entries are told apart by type: a QueryCondition is built on its own and a list is
            // built as an Or group. Fragments that come out empty are dropped, so they leave no
            // dangling And.
            return string.Join(" And ", conditionList.Select(u => u is QueryCondition ? BuildQueryConditionStr((QueryCondition)u) : BuildQueryConditionGroupStr((List<QueryCondition>)u)).Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// 构建分页sql
        /// 此方法构建的分页方式，会导致 order by 之前的真实次序失效
        /// </summary>
        /// <exception cref="FriendlyException"></exception>
        private string BuildPageSql(string sql, QueryOrderBy orderBy, int pageSize = 20, int pageNo = 1)
        {
            // In Query this text is empty only when QueryContent is empty and no condition or
            // combo produced a term.
            if (string.IsNullOrWhiteSpace(sql))
            {
                throw Oops.Bah(ErpErrorCode.ErpBaseService1000, nameof(sql));
            }
            if (string.IsNullOrWhiteSpace(orderBy.FieldName))
            {
                throw Oops.Bah(ErpErrorCode.ErpBaseService1000, $"{nameof(orderBy)}.{nameof(orderBy.FieldName)}");
            }
            // The inner query numbers the rows by the order field, using Asc when Sort is 0 and
            // Desc otherwise. The outer query keeps rows numbered above pageSize*(pageNo-1) and
            // takes TOP pageSize of them, so page 3 at size 20 returns rows 41–60. The extra
            // _RowNumber column is included in each result row.
            return
$@"
DECLARE @pageSize INT,@pageNo INT
SELECT @pageSize={pageSize},@pageNo={pageNo}

SELECT TOP (@pageSize) *
FROM (
	SELECT ROW_NUMBER() OVER(ORDER BY {orderBy.FieldName} {(orderBy.Sort == 0 ? "Asc" : "Desc")}) AS _RowNumber,*
	FROM (
		{sql}
	) AS table1
) AS table2
WHERE _RowNumber > @pageSize * (@pageNo - 1)";
        }

        /// <summary>
        /// 构建匹配数量的 sql
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        private string BuildCountSql(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
            {
                // Unlike BuildPageSql, this reports the error through a localized message typed as
                // ArgumentException.
                throw Oops.Bah(L.Text["参数: {0} 不能为空", nameof(sql)], typeof(ArgumentException));
            }
            return
@$"
SELECT COUNT(1) AS _Count
FROM (
	{sql}
) AS table1";
        }

        /// <summary>
        /// Returns "" when the group is empty or all of its members produce empty text, so the
        /// caller drops the group entirely.
        /// </summary>
        private string BuildQueryConditionGroupStr(List<QueryCondition> orConditions)
        {
            if (orConditions.Count == 0)
            {
                return "";
            }
            List<string> tempList = orConditions.Select(BuildQueryConditionStr).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
            if (tempList.Count == 0)
            {
                return "";
            }
            return $"({string.Join(" Or ", tempList)})";
        }

        private string BuildQueryConditionStr(QueryCondition queryCondition)
        {
            // A null Value drops the condition for every operator, including IsNull and IsNotNull,
            // which do not otherwise read the value.
            if (queryCondition.Value == null)
            {
                return "";
            }
            string sqlStr = queryCondition.FieldName;
            string sqlValue = string.Empty;
            string sqlValue2 = string.Empty;
            // Between requires an IList with exactly two items, the lower bound first; anything
            // else throws before the switch.
            if (DataQueryOp.Between == queryCondition.Op)
            {
                if (queryCondition.Value is IList values)
                {
                    if (values.Count != 2)
                    {
                        throw new ArgumentException(L.Text["操作符为 {0} 时，value IList 的长度需要为2", DataQueryOp.Between]);
                    }
                    sqlValue = SqlParamConvert(values[0]);
                    sqlValue2 = SqlParamConvert(values[1]);
                }
                else
                {
                    throw new ArgumentException(L.Text["操作符为 {0} 时，value 值需要为 IList", DataQueryOp.Between]);
                }
            }
            else
            {
                sqlValue = SqlParamConvert(queryCondition.Value);
            }
            string resultStr = string.Empty;
            switch (queryCondition.Op)
            {
                case DataQueryOp.Equals:
                    resultStr = sqlStr + " = " + sqlValue;
                    break;
                case DataQueryOp.NotEquals:
                    resultStr = sqlStr + " <> " + sqlValue;
                    break;
                case DataQueryOp.Like:
                    // Like and NotLike bypass SqlParamConvert: they use the raw ToString with
                    // single quotes doubled and wrap it in %...%, so there is no '#' passthrough
                    // or date handling here.
                    resultStr = $"{sqlStr} Like '%{queryCondition.Value.ToString()?.Replace("'", "''")}%'";
                    break;
                case DataQueryOp.NotLike:
                    resultStr = $"{sqlStr} Not Like '%{queryCondition.Value.ToString()?.Replace("'", "''")}%'";
                    break;
                case DataQueryOp.GreaterThan:
                    resultStr = sqlStr + " > " + sqlValue;
                    break;
                case DataQueryOp.GreaterThanOrEquals:
                    resultStr = sqlStr + " >= " + sqlValue;
                    break;
                case DataQueryOp.LessThan:
                    resultStr = sqlStr + " < " + sqlValue;
                    break;
                case DataQueryOp.LessThanOrEquals:
                    resultStr = sqlStr + " <= " + sqlValue;
                    break;
                case DataQueryOp.In:
                    // A string is not an ICollection, so a text value takes the comma-split
                    // branch: "a, b,,c" gives 'a', 'b', 'c' after trimming. If no items result,
                    // resultStr stays empty and the condition is dropped.
                    if (queryCondition.Value is ICollection inValues)
                    {
                        IEnumerable<object> objs = inValues.Cast<object>();
                        sqlValue = string.Join(", ", objs.Select(SqlParamConvert));
                    }
                    else
                    {
                        sqlValue = string.Join(", ", (queryCondition.Value?.ToString() ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(SqlParamConvert));
                    }
                    if (sqlValue.Length > 0)
                    {
                        resultStr = sqlStr + " In (" + sqlValue + ")";
                    }
                    break;
                case DataQueryOp.NotIn:
                    if (queryCondition.Value is ICollection notInValues)
                    {
                        IEnumerable<object> objs = notInValues.Cast<object>();
                        sqlValue = string.Join(", ", objs.Select(SqlParamConvert));
                    }
                    else
                    {
                        sqlValue = string.Join(", ", (queryCondition.Value?.ToString() ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(SqlParamConvert));
                    }
                    if (sqlValue.Length > 0)
                    {
                        resultStr = sqlStr + " Not In (" + sqlValue + ")";
                    }
                    break;
                case DataQueryOp.IsNull:
                    resultStr = sqlStr + " Is Null";
                    break;
                case DataQueryOp.IsNotNull:
                    resultStr = sqlStr + " Is Not Null";
                    break;
                case DataQueryOp.Between:
                    // Both bounds are inclusive.
                    resultStr = $"{sqlStr} >= {sqlValue} And {sqlStr} <= {sqlValue2}";
                    break;
                default:
                    // Any operator not handled above stops the whole query build with this
                    // exception.
                    throw new NotImplementedException($"{nameof(BuildQueryConditionStr)} {nameof(queryCondition.Op)}: {queryCondition.Op} not implemented");
            }

            return resultStr;
        }

        /// <summary>
        /// Turns a value into SQL literal text. A DateTime is formatted with its default ToString
        /// inside quotes. A DateTimeOffset uses its DateTime part, so the offset is dropped. A bool
        /// becomes 1 or 0.
        /// </summary>
        private string SqlParamConvert(object value)
        {
            string result;
            if (value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                result = $"'{dateTime}'";
            }
            else if (value is DateTimeOffset)
            {
                DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
                result = $"'{dateTimeOffset.DateTime}'";
            }
            else if (value is bool)
            {
                bool boolValue = (bool)value;
                result = boolValue ? "1" : "0";
            }
            else
            {
                // A null value becomes an empty quoted literal ''.
                string rawText = value?.ToString() ?? "";
                string trimmedText = rawText.Trim();
                // Text is trimmed, its single quotes are doubled, and it is wrapped in quotes, so
                // O'Neil becomes 'O''Neil'. Text starting with '#' is emitted without the '#' and
                // unquoted, so "#GETDATE()" becomes GETDATE().
                result = ((!trimmedText.StartsWith("#")) ? ("'" + trimmedText.Replace("'", "''") + "'") : trimmedText[1..]);
            }

            return result;
        }
    }
}

/*
 * Rewrites a query so that fields and filters on auxiliary-property ids (keys matching
 * auxPropId…FNumber or …FName) can be answered, then fills the results back in. BeforeQuery swaps
 * each such field for an empty placeholder column, appends the raw id column under an alias ending
 * in '_', and keeps that mapping in extra. It also turns matching filters into id conditions on
 * CustomFilter by searching the client's auxiliary-property table. AfterQuery reads the same extra
 * entry, looks each returned id up through the client to fill Number and Name, and drops the id
 * columns, so both calls must share one extra dictionary.
 */
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using Furion.Localization;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 辅助资料处理查询处理器
/// </summary>
public class AuxPropHandleQuery: IQueryHandle
{
    /// <summary>
    /// Case-insensitive, and 'auxPropId' may sit anywhere in the key, so 'FAuxPropId.FNumber'
    /// matches; spaces around the dot are allowed.
    /// </summary>
    private readonly Regex _auxPropIdFNumberRegex =
        new Regex(@"auxPropId\w*\s*\.\s*FNumber", RegexOptions.IgnoreCase);

    private readonly Regex _auxPropIdFNameRegex =
        new Regex(@"auxPropId\w*\s*\.\s*FName", RegexOptions.IgnoreCase);

    /// <summary>
    /// For these forms the field placeholders and mappings are still set up, but the filter
    /// rewriting below is skipped.
    /// </summary>
    private static readonly List<string> IgnoreHandleFormIds = new List<string>() 
    { 
        "BD_FLEXVALUESDETAIL", 
        "BD_FLEXVALUES", 
        "BD_FLEXSITEMDETAILV", 
        "BD_FLEXAUXPROPERTY" 
    };
    /// <summary>
    /// Returns null on every path; its effect is the in-place edits to param.FieldKeys,
    /// param.Filters and param.CustomFilter plus the mapping stored in extra.
    /// </summary>
    public List<Dictionary<string, dynamic>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, dynamic> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // 记录字段的映射关系，用于后续数据处理
        var fieldNameMappings = new Dictionary<string, (string FNumberFieldName, string FNameFieldName)>();

        // The list grows during the loop because id columns are appended at the end, so Count is
        // re-read each pass; the appended entries contain no '.FNumber' or '.FName' and never
        // match again.
        for (int i = 0; i < param.FieldKeys.Count; i++)
        {
            var fieldKey = param.FieldKeys[i];
            var aliasFieldKey = K3CloudWebApiClient.GetFieldAliasName(fieldKey);
            // 判断条件是否满足一个正则匹配
            bool isMatchFNumberField = _auxPropIdFNumberRegex.IsMatch(fieldKey);
            bool isMatchFNameField = _auxPropIdFNameRegex.IsMatch(fieldKey);

            if (isMatchFNumberField || isMatchFNameField)
            {
                // Insert then Remove replaces the field in place: the original shifts to i+1 and
                // Remove takes out its first match, so column order is kept and i points at the
                // placeholder.
                param.FieldKeys.Insert(i, "'' AS " + aliasFieldKey);
                // 移除原字段
                param.FieldKeys.Remove(fieldKey);
                // 基础资料字段的key
                var mappingKey = fieldKey.Substring(0, fieldKey.IndexOf('.'));
                // 辅助资料字段映射的别名
                var mappingAliasName = mappingKey + "_";

                // FNumber and FName of the same id field share one id column, e.g.
                // 'FAuxPropId.FNumber' and 'FAuxPropId.FName' append only 'FAuxPropId AS
                // FAuxPropId_' and map FAuxPropId_ to both placeholder aliases.
                if (!fieldNameMappings.ContainsKey(mappingAliasName))
                {
                    // 添加映射字段
                    param.FieldKeys.Add(mappingKey + " AS " + mappingAliasName);
                    fieldNameMappings.Add(mappingAliasName, ("", ""));
                }

                if (isMatchFNumberField)
                {
                    // Tuple entries are values, so the whole entry is rewritten with one half
                    // replaced.
                    fieldNameMappings[mappingAliasName] = (aliasFieldKey, fieldNameMappings[mappingAliasName].FNameFieldName);
                }

                if (isMatchFNameField)
                {
                    fieldNameMappings[mappingAliasName] = (fieldNameMappings[mappingAliasName].FNumberFieldName, aliasFieldKey);
                }
            }
        }

        // Stored before the form-id check so that AfterQuery still fills the placeholders for the
        // ignored forms.
        extra["AuxPropHandleQuery_fieldNameMappings"] = fieldNameMappings;

        if (IgnoreHandleFormIds.Contains(param.FormId))
        {
            return null;
        }

        // 获取辅助资料单据体信息（BD_FLEXSITEMDETAILV指定数据过滤不处理，在其他处理器中处理）
        var allAuxPropInfos = client.GetAllAuxPropInfoTable();

        // 基础资料过滤条件处理
        for (int i = param.Filters.Count - 1; i >= 0; i--)
        {
            // Walks backwards because matched filters are removed from the list inside the loop.
            QueryFilter filter = param.Filters[i];
            bool isMatchFNumberField = _auxPropIdFNumberRegex.IsMatch(filter.FieldKey);
            bool isMatchFNameField = _auxPropIdFNameRegex.IsMatch(filter.FieldKey);

            if (isMatchFNumberField || isMatchFNameField)
            {
                // The original filter is always dropped; it is replaced below by a condition on
                // the id column, or by nothing when a LIKE-style operator has an empty value.
                param.Filters.Remove(filter);

                string fieldName = K3CloudWebApiClient.GetOriginFieldName(filter.FieldKey);
                // Id column name, e.g. 'FAuxPropId' from 'FAuxPropId.FNumber', used in the IN and
                // IS NULL conditions.
                string auxPropIdField = K3CloudWebApiClient.GetOriginFieldName(filter.FieldKey).Split('.')[0];
                // Column of the auxiliary-property DataTable that the value is searched in.
                string realField = isMatchFNumberField ? "FNumber" : "FName";

                // 辅助资料的查询只支持Contains、StartsWith、EndsWith、Equals、IsNotNull、IsNull
                if (filter.Op != QueryType.Contains && filter.Op != QueryType.StartsWith
                    && filter.Op != QueryType.EndsWith && filter.Op != QueryType.Equals
                    && filter.Op != QueryType.IsNotNull && filter.Op != QueryType.IsNull)
                {
                    // Any other operator aborts the whole query with a localized message naming
                    // the field.
                    throw new K3CloudClientException(L.Text["辅助属性字段: {0} 只支持 Contains、StartsWith、EndsWith、Equals、IsNotNull、IsNull 的查询", fieldName]);
                }

                switch (filter.Op)
                {
                    case QueryType.NotContains:
                        break;
                    case QueryType.Contains:
                        if (string.IsNullOrEmpty(filter.Value?.ToString() ?? ""))
                        {
                            // An empty value adds no condition; since the filter was already
                            // removed, this field ends up unfiltered.
                            continue;
                        }

                        // DataTable.Select with a LIKE expression returns the matching rows, and
                        // their FID values become the id list, e.g. FIDs 101 and 102 give
                        // 'FAuxPropId IN (101,102)'.
                        var containsFIDs = allAuxPropInfos.Select($"{realField} like '%{EscapeFilterValue(filter.Value, true)}%'").Select(u => u.Field<long>("FID")).ToList();
                        if (containsFIDs.Count == 0)
                        {
                            // 添加一个不可能存在的值，确保查询结果为空而不是查询所有
                            containsFIDs.Add(-1);
                        }
                        var containsFilterString = auxPropIdField + " IN (" + string.Join(",", containsFIDs) + ")";
                        // The condition is ANDed onto any existing filter, which is wrapped in
                        // parentheses, e.g. 'A > 0' becomes '(A > 0) AND FAuxPropId IN (101,102)'.
                        param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? containsFilterString : "(" + param.CustomFilter + ") AND " + containsFilterString;
                        break;
                    case QueryType.StartsWith:
                        if (string.IsNullOrEmpty(filter.Value?.ToString() ?? ""))
                        {
                            continue;
                        }

                        var startsWithFIDs = allAuxPropInfos.Select($"{realField} like '{EscapeFilterValue(filter.Value, true)}%'").Select(u => u.Field<long>("FID")).ToList();
                        if (startsWithFIDs.Count == 0)
                        {
                            // 添加一个不可能存在的值，确保查询结果为空而不是查询所有
                            startsWithFIDs.Add(-1);
                        }
                        var startsWithFilterString = auxPropIdField + " IN (" + string.Join(",", startsWithFIDs) + ")";
                        param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? startsWithFilterString : "(" + param.CustomFilter + ") AND " + startsWithFilterString;
                        break;
                    case QueryType.EndsWith:
                        if (string.IsNullOrEmpty(filter.Value?.ToString() ?? ""))
                        {
                            continue;
                        }

                        var endsWithFIDs = allAuxPropInfos.Select($"{realField} like '%{EscapeFilterValue(filter.Value, true)}'").Select(u => u.Field<long>("FID")).ToList();
                        if (endsWithFIDs.Count == 0)
                        {
                            // 添加一个不可能存在的值，确保查询结果为空而不是查询所有
                            endsWithFIDs.Add(-1);
                        }
                        var endsWithFilterString = auxPropIdField + " IN (" + string.Join(",", endsWithFIDs) + ")";
                        param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? endsWithFilterString : "(" + param.CustomFilter + ") AND " + endsWithFilterString;
                        break;
                    case QueryType.Equals:
                        // Unlike the LIKE cases there is no empty-value skip, so an empty value
                        // looks for rows whose column equals ''; wildcards are not escaped because
                        // '=' compares literally.
                        var equalsFIDs = allAuxPropInfos.Select($"{realField} = '{EscapeFilterValue(filter.Value, false)}'").Select(u => u.Field<long>("FID")).ToList();
                        if (equalsFIDs.Count == 0)
                        {
                            // 添加一个不可能存在的值，确保查询结果为空而不是查询所有
                            equalsFIDs.Add(-1);
                        }
                        var equalsFilterString = auxPropIdField + " IN (" + string.Join(",", equalsFIDs) + ")";
                        param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? equalsFilterString : "(" + param.CustomFilter + ") AND " + equalsFilterString;
                        break;
                    case QueryType.IsNotNull:
                        // Null tests need no lookup and check the id column directly.
                        var isNotNullCond = auxPropIdField + " IS NOT NULL";
                        param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? isNotNullCond : "(" + param.CustomFilter + ") AND " + isNotNullCond;
                        break;
                    case QueryType.IsNull:
                        var isNullCond = auxPropIdField + " IS NULL";
                        param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? isNullCond : "(" + param.CustomFilter + ") AND " + isNullCond;
                        break;
                }
            }
        }

        return null; // 继续执行原有查询逻辑
    }

    /// <summary>
    /// 转义DataTable筛选表达式中的字符串值
    /// </summary>
    /// <param name="value">条件值</param>
    /// <param name="isLike">是否用于like匹配（需转义通配符）</param>
    private static string EscapeFilterValue(object value, bool isLike)
    {
        // Null becomes ''; each quote is doubled so the value stays inside the quoted literal,
        // e.g. O'Neil becomes O''Neil.
        var text = value?.ToString() ?? "";
        var sb = new StringBuilder(text.Length);
        foreach (var ch in text)
        {
            switch (ch)
            {
                case '\'':
                    sb.Append("''");
                    break;
                case '[':
                case ']':
                case '*':
                case '%':
                    // For LIKE, wildcard and bracket characters are wrapped in brackets so they
                    // match literally, e.g. '50%' becomes '50[%]' and '[' becomes '[[]'.
                    if (isLike)
                    {
                        sb.Append('[').Append(ch).Append(']');
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                    break;
                default:
                    sb.Append(ch);
                    break;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Needs the extra dictionary filled by BeforeQuery; without its entry the result is left
    /// untouched.
    /// </summary>
    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, dynamic>> result, Dictionary<string, dynamic> extra, ILogger logger, IMemoryCache memoryCache)
    {
        string extraName = "AuxPropHandleQuery_fieldNameMappings";

        if (!extra.ContainsKey(extraName))
        {
            return;
        }

        var fieldNameMappings = (Dictionary<string, (string FNumberFieldName, string FNameFieldName)>)extra[extraName];

        // 处理返回结果，为包含辅助属性ID的记录添加对应的描述信息 
        foreach (var record in result)
        {
            foreach (var kvp in fieldNameMappings)
            {
                // A null id leaves the placeholder columns as the query returned them.
                if (record[kvp.Key] != null)
                {
                    var auxPropId = (long)record[kvp.Key];
                    // One client lookup per non-null id per record; only the placeholder aliases
                    // that were requested get written.
                    var auxPropInfo = client.GetAuxPropInfo(auxPropId);

                    if (!string.IsNullOrEmpty(kvp.Value.FNumberFieldName))
                    {
                        record[kvp.Value.FNumberFieldName] = auxPropInfo.Number;
                    }

                    if (!string.IsNullOrEmpty(kvp.Value.FNameFieldName))
                    {
                        record[kvp.Value.FNameFieldName] = auxPropInfo.Name;
                    }
                }
            }
        }

        // The id columns exist only for this lookup, so they are removed after every record is
        // filled, leaving the requested columns.
        if (fieldNameMappings != null && fieldNameMappings.Count > 0)
        {
            // 移除辅助属性ID字段
            foreach (var record in result)
            {
                foreach (var kvp in fieldNameMappings)
                {
                    record.Remove(kvp.Key);
                }
            }
        }
    }
}

/*
 * Lets a bill query select, filter and sort location fields written as a location or place id
 * field followed by .FNumber or .FName. BeforeQuery swaps such columns for empty placeholders and
 * adds the raw location id and the paired stock id as helper columns. It turns matching filters
 * into id IN lists found in a location table from the client, expands matching sorts into one sort
 * per flex field, and saves what it changed in extra. AfterQuery reads extra back and builds each
 * number and name from the location's flex values, arranged in the stock's flex-key order. It then
 * fills the placeholders, deletes the helper columns and restores the original sort list. Forms in
 * IgnoreHandleFormIds bypass both steps.
 */
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 仓位信息查询
    /// 需要在过滤字符串增加查询<code>stockLocId.FNumber</code>,<code>stockLocId.FNumber</code>
    /// </summary>
    public class StockLocHandleQuery : IQueryHandle
    {
        /// <summary>
        /// 匹配 stockLoc + .FNumber 或 stockPlace + .FNumber
        /// </summary>
        private readonly Regex _stockLocIdFNumberRegex = new(@"(stockLoc\w*Id\w*\s*\.\s*FNumber|stockPlace\w*Id\w*\s*\.\s*FNumber)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 匹配 stockLoc + .FName 或 stockPlace + .FName
        /// </summary>
        private readonly Regex _stockLocIdFNameRegex = new(@"(stockLoc\w*Id\w*\s*\.\s*FName|stockPlace\w*Id\w*\s*\.\s*FName)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 根据库位id获取仓库id
        /// </summary>
        private string GetStockLocIdRelStockId(string stockLocId)
        {
            // Derives the stock field paired with a location field by deleting every 'Loc' and
            // 'Place', ignoring case. FStockLocId and FStockPlaceId both give FStockId.
            return stockLocId
                .Replace("Loc", "", StringComparison.OrdinalIgnoreCase)
                .Replace("Place", "", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 转义表达式中的字符串值
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so the value stays inside the quoted literal of a
            // DataTable.Select expression: A'B becomes A''B.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// 转义 like 表达式中的字符串值
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            // Builds a literal for a DataTable LIKE pattern. The wildcard characters * and % and
            // both brackets are each wrapped in brackets so they match literally, and single
            // quotes are doubled. For example, 50%[a] becomes 50[%][[]a[]].
            var sb = new StringBuilder();
            foreach (var c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                {
                    sb.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// For these forms both BeforeQuery and AfterQuery return immediately, leaving the query
        /// and its results unchanged.
        /// </summary>
        private static readonly List<string> IgnoreHandleFormIds=new List<string>
        {
            "BD_FLEXVALUESDETAIL",
            "BD_FLEXVALUES",
            "BD_FLEXSITEMDETAILV",
            "BD_FLEXAUXPROPERTY"
        };

        /// <summary>
        /// Prepares the query before it runs and returns null on every path. It throws
        /// K3CloudClientException for an unsupported operator on a location field. It mutates param
        /// in place and records its changes in extra, which AfterQuery reads; without those entries
        /// AfterQuery rewrites nothing.
        /// </summary>
        public List<Dictionary<string, object>>? BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, object> extra,
            ILogger logger, IMemoryCache memoryCache)
        {
            if (IgnoreHandleFormIds.Contains(param.FormId))
            {
                return null;
            }
            // 用于替换查询
            var mappings =
                new Dictionary<string, (string newNumberFieldName, string newNameFieldName, string stockLocIdSqlFieldName)>();
            // 待排除的存在查询的字段
            var extraAliasFieldKeys = new List<string>();
            // Holds alias names of the columns as the caller requested them. They are taken before
            // the loop below edits FieldKeys, so a stock field the caller already selected is not
            // added again.
            var existsAliasFieldKeys =
                param.FieldKeys.Select(K3CloudWebApiClient.GetFieldAliasName).ToList();
            // 检查字段
            for (var i = 0; i < param.FieldKeys.Count; i++)
            {
                var fieldKey = param.FieldKeys[i];
                var fieldKeyAliasName = K3CloudWebApiClient.GetFieldAliasName(fieldKey);
                var isMatchNumber = _stockLocIdFNumberRegex.IsMatch(fieldKey);
                var isMatchName = _stockLocIdFNameRegex.IsMatch(fieldKey);
                // The loop also reaches the 'X AS X_' entries appended below, but having no dot
                // before FNumber or FName, they never match.
                if (!isMatchNumber && !isMatchName)
                {
                    // 不是 _stocklocid.fnumber 的字段
                    continue;
                }

                // 替换原来的字段
                param.FieldKeys.Insert(i, $"'' AS {fieldKeyAliasName}");
                // The empty placeholder was just inserted at i, pushing the original key to i+1.
                // Removing the original leaves the placeholder where it was, so result columns
                // keep their order and the loop continues at the next original key.
                param.FieldKeys.Remove(fieldKey);
                // 仓位信息
                var stockLocIdFieldName = fieldKey.Substring(0, fieldKey.IndexOf('.'));
                // There is one placeholder per location field: FStockLocId.FNumber and
                // FStockLocId.FName both map to FStockLocId_. That placeholder selects the raw
                // location id and later serves as the mapping key.
                var aliasFieldKey = $"{stockLocIdFieldName}_"; // 临时占位字段
                if (!mappings.ContainsKey(aliasFieldKey))
                {
                    // 添加临时占位字段
                    param.FieldKeys.Add(stockLocIdFieldName + " AS " + aliasFieldKey);
                    // The tuple starts empty and is filled below one slot at a time. A location
                    // requested only by number therefore keeps an empty name alias, which
                    // AfterQuery skips when writing.
                    mappings.Add(aliasFieldKey, ("", "", ""));
                }

                // 赋值临时替换字段
                var stockLocIdAliasFieldKey = GetStockLocIdRelStockId(stockLocIdFieldName);
                if (isMatchNumber)
                {
                    // Each branch replaces one slot and keeps the other, so number and name
                    // requests for the same location field end in one combined entry.
                    mappings[aliasFieldKey] = (fieldKeyAliasName, mappings[aliasFieldKey].Item2, stockLocIdAliasFieldKey);
                }

                if (isMatchName)
                {
                    mappings[aliasFieldKey] = (mappings[aliasFieldKey].Item1, fieldKeyAliasName, stockLocIdAliasFieldKey);
                }

                // 仓库id查询字段，存在于查询列中，不添加多余查询，存在的会在后边剔除FieldKeys
                if (!existsAliasFieldKeys.Contains(stockLocIdAliasFieldKey, StringComparer.OrdinalIgnoreCase) &&
                    !extraAliasFieldKeys.Contains(stockLocIdAliasFieldKey, StringComparer.OrdinalIgnoreCase))
                {
                    // 用于通用字段处理时机查询
                    extraAliasFieldKeys.Add(stockLocIdAliasFieldKey);
                }
            }

            // Stock fields are appended after the loop so they are not rescanned and so AfterQuery
            // can strip them from the results. AfterQuery needs each one to decide how a
            // location's value is built.
            param.FieldKeys.AddRange(extraAliasFieldKeys);

            // These keys tie BeforeQuery to AfterQuery. AfterQuery looks them up with TryGetValue,
            // so renaming one side alone makes it silently skip the rewrite.
            extra["StockLocHandleQuery_extraAliasFieldKeys"] = extraAliasFieldKeys;
            extra["StockLocHandleQuery_fieldNameMappings"] = mappings;

            // 提前获取 表结构
            DataTable? stocklocTable = null;
            // 检查查询
            for (var i = param.Filters.Count - 1; i >= 0; i--)
            {
                // Walking backwards lets matched filters be removed without skipping the following
                // one.
                var filter = param.Filters[i];
                var isMatchNumber = _stockLocIdFNumberRegex.IsMatch(filter.FieldKey);
                var isMatchName = _stockLocIdFNameRegex.IsMatch(filter.FieldKey);
                if (!isMatchNumber && !isMatchName)
                {
                    continue;
                }

                param.Filters.Remove(filter);
                var originFieldName = K3CloudWebApiClient.GetOriginFieldName(filter.FieldKey);
                // Only the part before the first dot is kept, so FStockLocId.FNumber yields
                // FStockLocId, and the new condition tests the location id column itself.
                var originIdFieldName = K3CloudWebApiClient.GetOriginFieldName(filter.FieldKey).Split('.')[0];

                // This is the lookup-table column the operator is evaluated against; the matching
                // rows supply FStockLocId values.
                var queryField = isMatchNumber ? "FStockLocIdNumber" : "FStockLocIdName";
                // 仅支持查询条件与排序
                if (filter.Op != QueryType.Contains && filter.Op != QueryType.StartsWith && filter.Op != QueryType.EndsWith &&
                    filter.Op != QueryType.Equals && filter.Op != QueryType.IsNotNull && filter.Op != QueryType.IsNull)
                {
                    throw new K3CloudClientException(L.Text["仓位字段: {0} 只支持 Contains、StartsWith、EndsWith、Equals、IsNotNull、IsNull 的查询", originFieldName]);
                }

                // 获取表结构
                stocklocTable ??= client.GetStockStockLocTable();

                // The ??= above fetches the table at most once per call, and only when some filter
                // touches a location field.
                switch (filter.Op)
                {
                    case QueryType.NotContains:
                        break;
                    case QueryType.Contains:
                        // An empty Contains value adds no condition, so the removed filter simply
                        // stops restricting the query. StartsWith and EndsWith behave the same,
                        // while Equals still compares against an empty string.
                        if (String.IsNullOrEmpty(filter.Value?.ToString() ?? ""))
                        {
                            break;
                        }

                        {
                            // 含
                            var stocklocIds = stocklocTable.Select($"{queryField} like '%{EscapeLikeValue(filter.Value?.ToString() ?? "")}%'")
                                .Select(u => u.Field<long>("FStockLocId")).Distinct().ToList();
                            if (stocklocIds.Count == 0)
                            {
                                // Without a match the id list would be empty, and 'IN ()' is not
                                // valid SQL; adding -1 keeps the list non-empty.
                                stocklocIds.Add(-1);
                            }

                            {
                                var sqlFilter = $"{originIdFieldName} IN ({string.Join(",", stocklocIds)})";
                                // Conditions are ANDed onto any existing custom filter, which is
                                // parenthesised first. For example, 'A=1' plus ids 5 and 7 on
                                // FStockLocId becomes '(A=1) AND FStockLocId IN (5,7)'.
                                param.CustomFilter = String.IsNullOrWhiteSpace(param.CustomFilter)
                                    ? sqlFilter
                                    : $"({param.CustomFilter}) AND {sqlFilter}";
                            }
                        }

                        break;
                    case QueryType.StartsWith:
                        if (String.IsNullOrEmpty(filter.Value?.ToString() ?? ""))
                        {
                            break;
                        }

                        {
                            // 起始
                            var stocklocIds = stocklocTable.Select($"{queryField} like '{EscapeLikeValue(filter.Value?.ToString() ?? "")}%'")
                                .Select(u => u.Field<long>("FStockLocId")).Distinct().ToList();
                            if (stocklocIds.Count == 0)
                            {
                                stocklocIds.Add(-1);
                            }

                            {
                                var sqlFilter = $"{originIdFieldName} IN ({string.Join(",", stocklocIds)})";
                                param.CustomFilter = String.IsNullOrWhiteSpace(param.CustomFilter)
                                    ? sqlFilter
                                    : $"({param.CustomFilter}) AND {sqlFilter}";
                            }
                        }
                        break;
                    case QueryType.EndsWith:
                        if (String.IsNullOrEmpty(filter.Value?.ToString() ?? ""))
                        {
                            break;
                        }

                        {
                            // 结束
                            var stocklocIds = stocklocTable.Select($"{queryField} like '%{EscapeLikeValue(filter.Value?.ToString() ?? "")}'")
                                .Select(u => u.Field<long>("FStockLocId")).Distinct().ToList();
                            if (stocklocIds.Count == 0)
                            {
                                stocklocIds.Add(-1);
                            }

                            {
                                var sqlFilter = $"{originIdFieldName} IN ({string.Join(",", stocklocIds)})";
                                param.CustomFilter = String.IsNullOrWhiteSpace(param.CustomFilter)
                                    ? sqlFilter
                                    : $"({param.CustomFilter}) AND {sqlFilter}";
                            }
                        }
                        break;
                    case QueryType.Equals:
                        {
                            // 等于
                            var stocklocIds = stocklocTable.Select($"{queryField} = '{EscapeFilterValue(filter.Value?.ToString() ?? "")}'")
                                .Select(u => u.Field<long>("FStockLocId")).Distinct().ToList();
                            if (stocklocIds.Count == 0)
                            {
                                stocklocIds.Add(-1);
                            }

                            {
                                var sqlFilter = $"{originIdFieldName} IN ({string.Join(",", stocklocIds)})";
                                param.CustomFilter = String.IsNullOrWhiteSpace(param.CustomFilter)
                                    ? sqlFilter
                                    : $"({param.CustomFilter}) AND {sqlFilter}";
                            }
                        }
                        break;
                    // Null checks use no table rows and test the id column directly, though the
                    // table has already been fetched above.
                    case QueryType.IsNotNull:
                        {
                            // 不为null
                            var sqlFilter = $"{originIdFieldName} IS NOT NULL";
                            param.CustomFilter = String.IsNullOrWhiteSpace(param.CustomFilter)
                                ? sqlFilter
                                : $"({param.CustomFilter}) AND {sqlFilter}";
                        }
                        break;
                    case QueryType.IsNull:
                        {
                            // 为null
                            var sqlFilter = $"{originIdFieldName} IS NULL";
                            param.CustomFilter = String.IsNullOrWhiteSpace(param.CustomFilter)
                                ? sqlFilter
                                : $"({param.CustomFilter}) AND {sqlFilter}";
                        }
                        break;
                }
            }


            // 检查排序
            extra["StockLocHandleQuery_backupOrderBys"] = new List<QueryOrder>(param.Orders);
            // A copy of the original orders was saved just above so AfterQuery can put them back.
            // The loop runs backwards so inserted orders, which sit at or after i, are not visited
            // again.
            for (int i = param.Orders.Count - 1; i >= 0; i--)
            {
                var order = param.Orders[i];
                var isMatchNumber = _stockLocIdFNumberRegex.IsMatch(order.FieldKey);
                var isMatchName = _stockLocIdFNameRegex.IsMatch(order.FieldKey);
                if (!isMatchNumber && !isMatchName)
                {
                    continue;
                }

                param.Orders.Remove(order);
                var originIdFieldName = K3CloudWebApiClient.GetOriginFieldName(order.FieldKey).Split('.')[0];


                // 替换
                var flexFieldKeys = client.GetStockLocFlexFieldKeys();
                // The matched order is replaced by one order per flex field, at the same position
                // and with the same direction. For example, keys K1 and K2 turn an FNumber sort on
                // FStockLocId into FStockLocId.K1.FNumber then FStockLocId.K2.FNumber.
                var newOrderKeys = flexFieldKeys.Select(flexFieldKey =>
                    $"{originIdFieldName}.{flexFieldKey}.{(isMatchNumber ? "FNumber" : "FName")}");

                var newOrders = newOrderKeys.Select(fieldKey => new QueryOrder(fieldKey, order.QueryOrderType)).ToList();

                param.Orders.InsertRange(i, newOrders);
            }

            return null;
        }

        /// <summary>
        /// Rewrites results using what BeforeQuery stored in extra. When those entries are absent,
        /// the casts yield null and the empty defaults are used, so nothing changes and no orders
        /// are restored.
        /// </summary>
        public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, object>> result,
            Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
        {
            if (IgnoreHandleFormIds.Contains(param.FormId))
            {
                return;
            }
            extra.TryGetValue("StockLocHandleQuery_extraAliasFieldKeys", out var value2);
            var extraAliasFieldKeys = (List<string>)value2 ?? new List<string>();
            extra.TryGetValue("StockLocHandleQuery_fieldNameMappings", out var value1);
            var fieldNameMappings = (Dictionary<string, (string newNumberFieldName, string newNameFieldName, string stockLocIdSqlFieldName)>)value1 ??
                                    new Dictionary<string, (string newNumberFieldName, string newNameFieldName, string stockLocIdSqlFieldName)>();


            // 替换字段
            if (fieldNameMappings.Count > 0)
            {
                // Records are processed in parallel. Each thread writes only to its own record
                // dictionary, but the client lookups below run concurrently across records.
                Parallel.ForEach(result, record =>
                {
                    foreach (var mapping in fieldNameMappings)
                    {
                        // A null placeholder means the row has no location, so its empty columns
                        // are left as they are.
                        if (record[mapping.Key] == null)
                        {
                            continue;
                        }

                        // Both values are unboxed as long, so these columns must come back boxed
                        // as long or the cast throws InvalidCastException.
                        var flexGroupId = (long)record[mapping.Value.stockLocIdSqlFieldName];
                        var stockLocRecordId = (long)record[mapping.Key];
                        var stocklocInfo = client.GetStockLocInfo(stockLocRecordId);
                        string newFNumber, newFName;
                        if (stocklocInfo.Id == 0) // 没查询到，就是实际值
                        {
                            newFNumber = stocklocInfo.Number;
                            newFName = stocklocInfo.Name;
                        }
                        else if (flexGroupId != 0)
                        {
                            var flexInfo = client.GetStockFlexInfo(flexGroupId);
                            if (flexInfo.IsOpenLocation) // 使用仓位
                            {
                                // The location's value for each of the stock's flex keys goes at
                                // that key's index in the stock's order. Keys the location lacks
                                // stay null and become empty parts: stock keys K1, K2 with only K2
                                // = 02 give '.02'.
                                var flexNumbers = new string[flexInfo.FlexKeys.Count];
                                var flexNames = new string[flexInfo.FlexKeys.Count];
                                for (int j = 0; j < flexInfo.FlexKeys.Count; j++)
                                {
                                    var flexKey = flexInfo.FlexKeys[j];
                                    // 取值
                                    var valueIndex = stocklocInfo.FlexKeys.IndexOf(flexKey);
                                    if (valueIndex > -1)
                                    {
                                        flexNumbers[j] = stocklocInfo.FlexNumbers[valueIndex];
                                        flexNames[j] = stocklocInfo.FlexNames[valueIndex];
                                    }
                                }

                                newFNumber = string.Join('.', flexNumbers);
                                newFName = string.Join('.', flexNames);
                            }
                            else // 不使用仓位
                            {
                                newFNumber = stocklocInfo.Number;
                                newFName = stocklocInfo.Name;
                            }
                        }
                        else // 没有仓位信息
                        {
                            newFNumber = stocklocInfo.Number;
                            newFName = stocklocInfo.Name;
                        }

                        // Only the columns the caller requested are written; a mapping built from
                        // an FName request alone has an empty number alias.
                        if (!String.IsNullOrEmpty(mapping.Value.newNumberFieldName))
                        {
                            record[mapping.Value.newNumberFieldName] = newFNumber;
                        }

                        if (!String.IsNullOrEmpty(mapping.Value.newNameFieldName))
                        {
                            record[mapping.Value.newNameFieldName] = newFName;
                        }
                    }
                });
            }

            // 删除临时字段
            if (fieldNameMappings.Count > 0)
            {
                // Placeholder columns are removed only after the parallel pass completes, since
                // that pass reads them. The stock columns are removed next, but only those
                // BeforeQuery added, not ones the caller selected.
                foreach (var record in result)
                {
                    foreach (var mapping in fieldNameMappings)
                    {
                        record.Remove(mapping.Key);
                    }
                }
            }

            // 删除额外查询的字段
            if (extraAliasFieldKeys.Count > 0)
            {
                foreach (var record in result)
                {
                    foreach (var fieldName in extraAliasFieldKeys)
                    {
                        record.Remove(fieldName);
                    }
                }
            }

            // 恢复排序
            extra.TryGetValue("StockLocHandleQuery_backupOrderBys", out var obj);
            // Only the order list is restored; the field keys, filters and custom filter edited in
            // BeforeQuery stay as modified in param.
            if (obj != null)
            {
                var backupOrderBys = (List<QueryOrder>)obj;
                param.Orders.Clear();
                param.Orders.AddRange(backupOrderBys);
            }
        }
    }
}

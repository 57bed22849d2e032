/*
 * Answers BD_StockStockLoc queries locally from the DataTable the client returns, without going
 * through the remote query. Filters are copied and their LIKE wildcards escaped, then turned into
 * a RowFilter string, and the orders into a sort string. A lone count(...) field returns just the
 * filtered row count. Otherwise every requested field is checked against the table's columns
 * before the rows are filtered, sorted and paged, and each row is projected onto the requested
 * aliases.
 */
using Mapster;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Text.RegularExpressions;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// BD_StockStockLoc 查询处理器
/// 使用缓存的数据进行查询，而不是每次都调用云星空接口
/// </summary>
public class BdStockStockLocQuery : IQueryHandle
{
    public List<Dictionary<string, object>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        if (param.FormId != "BD_StockStockLoc") return null;

        // Mapster copies each filter, so the escaping below changes only the copies and the
        // caller's param.Filters stays as given.
        List<QueryFilter> cloned = param.Filters.Select(u => u.Adapt<QueryFilter>()).ToList();
        foreach (var u in cloned)
        {
            // 如果查询值是字符串类型且操作类型为包含、不包含、开始于或结束于
            if (u.Value is string && (u.Op == QueryType.Contains || u.Op == QueryType.NotContains || u.Op == QueryType.StartsWith || u.Op == QueryType.EndsWith))
            {
                // 将查询字符串中的特殊字符进行转义
                u.Value = Regex.Replace(u.Value?.ToString() ?? "", @"[*%[\]]", "[$0]");
            }
        }

        // The filter string becomes a DataView RowFilter, so the escaped values must follow
        // DataColumn.Expression LIKE syntax, where brackets make * and % literal, for example
        // "50%" becomes "50[%]".
        string filterStr = client.BuildFilterStr(cloned, client.DbType);
        string orderStr = string.Join(", ", param.Orders.Select(client.BuildOrderStr));

        DataTable dt = client.GetStockStockLocTable();
        #region 特殊处理，如果是 select count(field) ，则直接返回总记录数
        // The count shortcut ignores ordering and paging and skips the column check, returning a
        // single record that holds the filtered row count under the field's alias.
        if (param.FieldKeys.Count == 1 && Regex.IsMatch(param.FieldKeys[0], @"count\([^)]+\)", RegexOptions.IgnoreCase))
        {
            // 获取字段别名
            string fieldAliasName = K3CloudWebApiClient.GetFieldAliasName(param.FieldKeys[0]);
            // 过滤数据并获取总记录数
            int totalCount = new DataView(dt, filterStr, "", DataViewRowState.CurrentRows).Count;
            return new List<Dictionary<string, object>> { new() { { fieldAliasName, totalCount } } };
        }
        #endregion

        #region 验证要查询的字段是否存在
        // All fields are validated before any row is built, so an unknown column throws
        // K3CloudClientException instead of producing a partial result.
        foreach (string item in param.FieldKeys)
        {
            // 获取实际字段名
            string originFieldName = K3CloudWebApiClient.GetOriginFieldName(item);
            if (!dt.Columns.Contains(originFieldName))
            {
                throw new K3CloudClientException($"BD_StockStockLoc 字段 {originFieldName} 不存在");
            }
        }
        #endregion

        DataTable filteredTable = new DataView(dt, filterStr, orderStr, DataViewRowState.CurrentRows).ToTable();

        // Paging uses a 1-based PageNo: PageNo 3 with PageSize 20 skips 40 rows and takes the next
        // 20.
        List<DataRow> rows = filteredTable.AsEnumerable().ToList();

        // 如果每页记录数为0，表示查询所有数据
        if (param.PageSize != 0)
        {
            // 执行分页
            rows = rows.Skip((param.PageNo - 1) * param.PageSize).Take(param.PageSize).ToList();
        }

        // 将DataRow转换为字典（仅包含查询的字段）
        return rows.Select(row =>
        {
            // Keys compare case-insensitively, so callers can read a value by its alias in any
            // letter case.
            Dictionary<string, object> record =
                new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            foreach (string item in param.FieldKeys)
            {
                // 获取实际字段名
                string originFieldName = K3CloudWebApiClient.GetOriginFieldName(item);
                // 获取字段别名
                string fieldAliasName = K3CloudWebApiClient.GetFieldAliasName(item);

                record[fieldAliasName] = row[originFieldName];
            }
            return record;
        }).ToList();
    }

    /// <summary>
    /// No post-processing is needed because BeforeQuery already returned finished records.
    /// </summary>
    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, object>> result, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
    }
}

/*
 * Shared base for the PDA cloud ERP models: it keeps the service provider and K3Cloud interface
 * passed to each subclass constructor and offers helpers to subclasses. ConvertToDataTable turns
 * query results, a list of field-to-value dictionaries, into a DataTable. GetScanHeadOrgId reads
 * the organisation ID from the scan head cached for a transaction. DictionaryEqualityComparer
 * compares dictionaries by their content.
 */
using Furion;
using Furion.FriendlyException;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Proxy;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// PDA 云ERP模型（基类）
    /// </summary>
    public abstract class PdaCloudModelBase
    {
        /// <summary>
        /// 服务提供程序
        /// </summary>
        protected IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// 金蝶K3Cloud接口
        /// </summary>
        protected K3CloudInterface K3CloudInterface { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected PdaCloudModelBase(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
        {
            ServiceProvider = serviceProvider;
            K3CloudInterface = k3CloudInterface;
        }

        /// <summary>
        /// 返回结果转换成DataTable
        /// </summary>
        /// <param name="result"></param>
        /// <param name="fieldKeys"></param>
        /// <returns></returns>
        protected DataTable ConvertToDataTable(List<Dictionary<string, object>> result, List<string> fieldKeys)
        {
            var dataTable = new DataTable();
            foreach (var fieldKey in fieldKeys)
            {
                // Each column is named by GetFieldAliasName of its field key, and the row loop
                // below reads values under that same name, so result rows must use these names as
                // keys.
                var fieldName = K3CloudWebApiClient.GetFieldAliasName(fieldKey);
                dataTable.Columns.Add(new DataColumn(fieldName));
            }
            foreach (var row in result)
            {
                var newRow = dataTable.NewRow();
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // The dictionary indexer throws KeyNotFoundException if a row lacks a column's
                    // key, and null values are stored as DBNull.Value.
                    newRow[dataColumn.ColumnName] = row[dataColumn.ColumnName] ?? DBNull.Value;
                }
                dataTable.Rows.Add(newRow);
            }
            // AcceptChanges leaves every added row Unchanged, so the returned table reports no
            // pending changes.
            dataTable.AcceptChanges();
            return dataTable;
        }

        /// <summary>
        /// 获取当前扫描包头部分当前组织ID，当【未】找到组织ID时，默认抛出异常中断执行
        /// </summary>
        /// <returns></returns>
        protected string GetScanHeadOrgId(long tranId, string orgIdFieldName = "OrgId", bool throwIfNoValue = true)
        {
            var pdaCacheService = App.GetService<PdaCacheService>(ServiceProvider);
            var billDataDto = pdaCacheService.GetBillData(tranId);
            var scanHead = billDataDto.ScanHead;

            // A missing value becomes an empty string. With throwIfNoValue false the caller gets
            // "" rather than null; with it true, an empty ID raises PdaK3Cloud1001.
            var orgId = scanHead[orgIdFieldName]?.ToString() ?? "";
            if (throwIfNoValue)
            {
                if (string.IsNullOrEmpty(orgId))
                {
                    throw Oops.Bah(PdaErrorCode.PdaK3Cloud1001);
                }
            }
            return orgId;
        }

        /// <summary>
        /// 比较两条记录的特性是否中的 KEY 和 Value【完全】一致
        /// </summary>
        protected class DictionaryEqualityComparer : IEqualityComparer<Dictionary<string, object>>
        {
            public bool Equals(Dictionary<string, object> x, Dictionary<string, object> y)
            {
                if (x == y) { return true; }
                if (x == null) { return false; }
                if (y == null) { return false; }
                if (x.GetType() != y.GetType()) { return false; }
                // Dictionaries are equal only when their comparers, counts, and keys and values
                // joined with '_' in enumeration order all match. For example, {A:1,B:2} gives
                // "A_B" and "1_2". Values compare by string form, so 1 and "1" match.
                return x.Comparer.Equals(y.Comparer) && x.Count == y.Count && string.Join('_', x.Keys).Equals(string.Join('_', y.Keys)) && string.Join("_", x.Values).Equals(string.Join("_", y.Values));
            }
            public int GetHashCode(Dictionary<string, object> obj)
            {
                // Hashes the same parts Equals compares, so equal dictionaries get equal hashes.
                return HashCode.Combine(obj.Comparer, obj.Count, string.Join('_', obj.Keys), string.Join("_", obj.Values));
            }
        }
    }
}

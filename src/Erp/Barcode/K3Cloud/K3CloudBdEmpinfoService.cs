/*
 * Lists ERP employee records from the BD_Empinfo form, either as a paged and filterable list or as
 * report rows, reading both through the K3 Cloud query client. PageAsync builds a QueryBillParam
 * from the input's optional filters, adds the per-user organisation filter and a sort order, and
 * passes it to the base class's PageQuery. GetReportData fetches the rows for a set of ids in one
 * large page and turns them into typed report rows. GetReportDataColAlias supplies the captions
 * for those report columns. Barcode generation from these rows is not supported.
 */
using Newtonsoft.Json;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    /// <summary>
    /// Publishes the service as a dynamic API under the erp/k3Cloud module.
    /// </summary>
    [ApiDescriptionSettings("Erp K3 Cloud", Name = "K3CloudBdEmpinfo", Module = "erp/k3Cloud", Order = 100)]
    public class K3CloudBdEmpinfoService : K3CloudBaseService<K3CloudBdEmpinfoInput>, IReportData, IDynamicApiController
    {
        #region 属性变量方法

        public K3CloudBdEmpinfoService(IServiceProvider serviceProvider)
           : base(serviceProvider)
        {

        }

        #endregion

        #region 操作

        /// <summary>
        /// A text filter is added only when its input value is not blank, and each one uses a
        /// Contains match, so an empty input returns the whole organisation-filtered list.
        /// </summary>
        public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(K3CloudBdEmpinfoInput input)
        {
            // The use-org number and name are read through the FUseOrgId reference and renamed
            // with AS, so they line up with the report row properties.
            var queryBillParam = new QueryBillParam()
            {
                FormId = "BD_Empinfo",

                FieldKeys = new List<string>()
                {
                    "FID",//主键Id
                    "FNumber",//编码
                    "FName",//名称
                    "FUseOrgId",//使用组织Id
                    "FUseOrgId.FNumber AS FUseOrgIdNumber",//使用组织编码
                    "FUseOrgId.FName AS FUseOrgIdName",//使用组织名称
                },
                PageNo = input.Page,
                PageSize = input.PageSize
            };

            if (!string.IsNullOrWhiteSpace(input.Number))
            {
                queryBillParam.Filters.Add(new QueryFilter("FNumber", QueryType.Contains, input.Number));
            }
            if (!string.IsNullOrWhiteSpace(input.Name))
            {
                queryBillParam.Filters.Add(new QueryFilter("FName", QueryType.Contains, input.Name));
            }
            if (!string.IsNullOrWhiteSpace(input.UseOrgIdNumber))
            {
                queryBillParam.Filters.Add(new QueryFilter("FUseOrgId.FNumber", QueryType.Contains, input.UseOrgIdNumber));
            }
            if (!string.IsNullOrWhiteSpace(input.UseOrgIdName))
            {
                queryBillParam.Filters.Add(new QueryFilter("FUseOrgId.FName", QueryType.Contains, input.UseOrgIdName));
            }

            // 非系统管理员根据关联机构过滤
            AddOrgFilterByUser(queryBillParam, "FUseOrgId.FNumber");

            // When GetOrderBy gives no order, rows are sorted by use-org number instead.
            var order = GetOrderBy(input, queryBillParam.FieldKeys);
            queryBillParam.Orders.Add(order ?? new QueryOrder("FUseOrgId.FNumber"));

            return await PageQuery(queryBillParam);
        }

        /// <summary>
        /// Employee rows are never turned into barcodes here, and any call ends in
        /// NotSupportedException.
        /// </summary>
        protected override void NewBarcodeMapping(Dictionary<string, object> billRow, BarBarcode barcode)
        {
            throw new NotSupportedException();
        }


        #endregion

        #region IReportData 实现

        /// <summary>
        /// This class receives the JSON round trip in GetReportData. Its property names match the
        /// queried field keys and aliases, and Json.NET's case-insensitive matching lets FID fill
        /// FId.
        /// </summary>
        public class K3CloudBdStockStockLocReportInfo
        {
            public string FId { get; set; }

            public string FNumber { get; set; }

            public string FName { get; set; }

            public string FUseOrgId { get; set; }

            public string FUseOrgIdNumber { get; set; }

            public string FUseOrgIdName { get; set; }
        }

        public List<object> GetReportData(StringIdsInput input)
        {
            // Everything is fetched in a single page of up to 10000 rows, sorted by number. Unlike
            // PageAsync, no organisation filter is added here.
            var queryBillParam = new QueryBillParam()
            {
                FormId = "BD_Empinfo",

                FieldKeys = new List<string>()
                {
                    "FID",//主键Id
                    "FNumber",//编码
                    "FName",//名称
                    "FUseOrgId",//使用组织Id
                    "FUseOrgId.FNumber AS FUseOrgIdNumber",//使用组织编码
                    "FUseOrgId.FName AS FUseOrgIdName",//使用组织名称
                },
                PageNo = 1,
                PageSize = 10000,
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter()
                    {
                        // An id may carry a suffix after an underscore, and only the part before
                        // the first '_' is sent, so '1001_2' queries FID 1001.
                        FieldKey = "FID",
                        Op = QueryType.StdIn,
                        Value = input.Ids.Select(u=>u.Split('_')[0]).ToList(),
                    }
                }
            };
            queryBillParam.Orders.Add(new QueryOrder("FNumber"));

            // Blocks on the async query, then serialises the raw rows so they can be deserialised
            // into the typed report class.
            var datasTemp = JsonConvert.SerializeObject(K3CloudInterface.GetK3CloudClient().QueryBillData(queryBillParam).GetAwaiter().GetResult());

            return JsonConvert.DeserializeObject<List<K3CloudBdStockStockLocReportInfo>>(datasTemp).Cast<object>().ToList();
        }

        /// <summary>
        /// The keys are the report row property names, and each maps to that column's display
        /// caption.
        /// </summary>
        public IDictionary<string, object> GetReportDataColAlias()
        {
            return new Dictionary<string, object>()
            {
                { $"{nameof(K3CloudBdStockStockLocReportInfo.FId)}", "主键Id" },
                { $"{nameof(K3CloudBdStockStockLocReportInfo.FNumber)}", "编码" },
                { $"{nameof(K3CloudBdStockStockLocReportInfo.FName)}", "名称" },
                { $"{nameof(K3CloudBdStockStockLocReportInfo.FUseOrgId)}", "使用组织Id" },
                { $"{nameof(K3CloudBdStockStockLocReportInfo.FUseOrgIdNumber)}", "使用组织编码" },
                { $"{nameof(K3CloudBdStockStockLocReportInfo.FUseOrgIdName)}", "使用组织名称" },
            };
        }

        #endregion
    }
}

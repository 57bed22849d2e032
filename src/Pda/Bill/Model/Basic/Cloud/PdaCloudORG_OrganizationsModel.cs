/*
 * Organisation lookup model that builds two K3Cloud query parameter sets: one to search
 * organisations by keyword and one to fetch a single organisation by ID. Both keep only forbid
 * status "A", return FOrgID as FID plus number and name, and sort by FNumber. When
 * BarBarcodeService enables the cloud-org filter, the keyword search is also limited to the
 * current user's organisation numbers.
 */
using Furion;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// PDA 云ERP_组织机构模型
    /// </summary>
    public class PdaCloudORG_OrganizationsModel : PdaCloudBasicLookupModel
    {
        /// <summary>
        /// 当前登录用户ID
        /// </summary>
        protected long CurUserId => long.Parse(App.User.FindFirst("UserId")?.Value ?? "0");

        /// <summary>
        /// 构造函数
        /// </summary>
        public PdaCloudORG_OrganizationsModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        /// <summary>
        /// 单据FormId
        /// </summary>
        protected override string FormId => "ORG_Organizations";

        /// <summary>
        /// 创建查询基础数据的参数对象
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // Uses the same field list as CreateGetBasicDataParam, so both queries return matching
            // columns. The FNumber and FName keyword filters share the group tag group1, while the
            // status filter has none.
            var queryParam = new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>
                {
                    /* string */
                    $"FOrgID AS FID",
                    $"FNumber AS FNumber",
                    $"FName AS FName"
                },
                Filters = new()
                {
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FNumber", QueryType.Contains, keyword, "group1"),
                    new QueryFilter("FName", QueryType.Contains, keyword, "group1"),
                },
                Orders = new()
                {
                    new QueryOrder("FNumber")
                }
            };

            var barBarcodeService = ServiceProvider.GetService<BarBarcodeService>();
            if (barBarcodeService.IsEnableCloudOrgFilter())
            {
                // CurUserId parses the signed-in user's UserId claim and falls back to 0 when the
                // claim is absent. long.Parse throws on a non-numeric value.
                var cloudOrgNumberSet = barBarcodeService.GetUserCloudOrgNumberByUserId(CurUserId);
                // Adds an FNumber StdIn filter over the user's organisation numbers.
                // CreateGetBasicDataParam adds no such filter, so a fetch by ID is not limited to
                // this set.
                queryParam.Filters.Add(new QueryFilter("FNumber", QueryType.StdIn, cloudOrgNumberSet));
            }

            return queryParam;
        }

        /// <summary>
        /// 创建获取指定数据ID数据的参数对象
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
            // Matches FOrgID exactly, but the status filter still applies, so an organisation
            // whose forbid status is not "A" is not returned even by ID.
            var queryParam = new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>
                {
                    /* string */
                    $"FOrgID AS FID",
                    $"FNumber AS FNumber",
                    $"FName AS FName"
                },
                Filters = new()
                {
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FOrgID", QueryType.Equals, id),
                },
                Orders = new()
                {
                    new QueryOrder("FNumber")
                }
            };
            return queryParam;
        }
    }
}

using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// Warehouse lookup for the scan's organization: keyword search by number or name, and a fetch
    /// by id.
    /// </summary>
    public class PdaCloudBD_STOCKModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_STOCKModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_STOCK";

        /// <summary>
        /// Number and name share "group1", so either may contain the keyword; organization and "A"
        /// status are both required.
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // The scan head's "OrgId" limits warehouses to the scan's organization.
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FStockId AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FNumber", QueryType.Contains, keyword, orGroup: "group1"),
                    new QueryFilter("FName", QueryType.Contains, keyword, orGroup: "group1")
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FNumber")
                }
            };
        }

        /// <summary>
        /// An id outside the organization, or for a disabled warehouse, gives no row because the
        /// search filters are repeated.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
            
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FStockId AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FStockId", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FNumber")
                }
            };
        }
    }
}

/*
 * Builds the K3 Cloud query parameters for supplier lookups on a PDA scan: a keyword search and a
 * fetch by internal FSupplierId. Both methods take the organization from the transaction's scan
 * head. Both keep only suppliers used by that organization whose FForbidStatus is "A". Both return
 * FSupplierId as FID with number and name, ordered by number. The base class chooses which
 * override runs.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_SupplierModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_SupplierModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_Supplier";

        /// <summary>
        /// FNumber and FName are each tested with Contains under the shared orGroup "group1", apart
        /// from the org and status filters. A keyword "10" finds supplier "V1001" through its
        /// number.
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // The org id comes from the scan head of this transaction under "OrgId", so the
            // supplier list follows the scan's organization.
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            // FSupplierId is aliased to FID so the key column carries the same name as in the
            // other lookup models.
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FSupplierId AS FID", "FNumber AS FNumber", "FName AS FName"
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
        /// Fetches one supplier by FSupplierId, still bound by org and status. An id that is
        /// forbidden or belongs to another using org returns no row.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
    
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FSupplierId AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FSupplierId", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FNumber")
                }
            };
        }
    }
}

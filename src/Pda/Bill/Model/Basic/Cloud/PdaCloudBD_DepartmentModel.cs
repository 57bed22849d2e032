/*
 * Builds the K3 Cloud query parameters for department lookups on a PDA scan: a keyword search and
 * a fetch by internal id. Both take the organization from the transaction's scan head. Both keep
 * only departments used by that organization whose FForbidStatus is "A". Both return FDEPTID,
 * number and name, ordered by number. The base class calls these overrides with the transaction id
 * and the search text or id.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_DepartmentModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_DepartmentModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_Department";

        /// <summary>
        /// The keyword filters on FNumber and FName share orGroup "group1", keeping them in a group
        /// apart from the org and status filters. A keyword such as "PR" hits department "PR01" by
        /// number, or a department whose name contains "PR".
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // The organization comes from the scan head of this transaction under the "OrgId" key,
            // so each transaction's org decides which departments appear.
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            // FDEPTID is exposed as FID so the key column name matches the other lookup models.
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FDEPTID AS FID", "FNumber AS FNumber", "FName AS FName"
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
        /// Looks up a single department by FDEPTID. The id must also pass the org and status
        /// filters, so a department that is forbidden or not used by the scan's organization
        /// returns nothing.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
      
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                     "FDEPTID AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FDEPTID", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FNumber")
                }
            };
        }
    }
}

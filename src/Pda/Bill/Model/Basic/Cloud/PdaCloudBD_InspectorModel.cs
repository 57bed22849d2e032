/*
 * Builds the K3 Cloud query parameters for inspector lookups on a PDA scan: a keyword search and a
 * fetch by internal FID. Both read the organization from the transaction's scan head. Both filter
 * on FBIZORGID rather than the FUseOrgId used by the other organization-bound models. Rows must
 * also have FForbidStatus "A". Results are ordered by number.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_InspectorModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_InspectorModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_Inspector";

        /// <summary>
        /// The inspector's FBIZORGID must equal the scan's org. Keyword matches on FNumber and
        /// FName share orGroup "group1".
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // The org id is taken from the scan head of this transaction under "OrgId", and it
            // drives the FBIZORGID filter below.
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FID AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                     new QueryFilter("FBIZORGID", QueryType.Equals, orgId),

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
        /// Resolves one inspector by FID. The FBIZORGID and status filters still apply, so an id
        /// from another business organization yields no row.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
           
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                     "FID AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FBIZORGID", QueryType.Equals, orgId),

                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FID", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FNumber")
                }
            };
        }
    }
}

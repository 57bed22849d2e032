/*
 * Builds the K3 Cloud query parameters for customer lookups from a PDA scan: one searches by
 * keyword, the other fetches a single customer by internal id. Both read the organization from the
 * transaction's scan head. Both limit rows to that using organization and to rows whose
 * FForbidStatus is "A". Both select the same three columns and sort by number. The methods
 * override base-class hooks, so the base class decides when each runs.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_CustomerModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_CustomerModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_Customer";

        /// <summary>
        /// The two Contains filters share orGroup "group1", which sets them apart from the
        /// ungrouped org and status filters, so the keyword is tested against FNumber and FName as
        /// one group. With keyword "01", a customer numbered "C0012" passes through its number.
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // The org id is read from the scan head of this transaction under the key "OrgId", so
            // scans for different organizations see different customer sets.
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            // FCUSTID is aliased to FID so the key column has the same name as in the other lookup
            // models.
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FCUSTID AS FID", "FNumber AS FNumber", "FName AS FName"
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
        /// Matches exactly one internal id, but the org and status filters still apply, so a
        /// forbidden customer or one from another organization returns no row.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FCUSTID AS FID", "FNumber AS FNumber", "FName AS FName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FCUSTID", QueryType.Equals, id)
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FNumber")
                }
            };
        }
    }
}

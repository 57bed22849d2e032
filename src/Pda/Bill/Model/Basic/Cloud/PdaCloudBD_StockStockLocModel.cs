/*
 * Builds K3 Cloud queries and lookup items for stock-and-location pairs on a PDA scan, keyed by
 * both ids joined with "_". GetLookupOutput creates keys such as "100_5". CreateGetBasicDataParam
 * splits such a key back into its two ids. CreateQueryCustomDataParam splits a
 * "stockNumber_locationNumber" string the same way but matches on numbers. All three queries take
 * the organization from the transaction's scan head. None filters on forbid status.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudBD_StockStockLocModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBD_StockStockLocModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        protected override string FormId => "BD_StockStockLoc";
        /// <summary>
        /// Combines the stock and location columns of each row into one item, so the key identifies
        /// the pair and not the stock alone.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {

            var output = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                // For StockId 100 and StockLocId 5 the key is "100_5", and the title is the two
                // numbers joined by a space, such as "S01 L02". A DBNull location renders as
                // empty, giving the key "100_".
                var item = new PdaLookupOutput
                {
                    Key = $"{row["StockId"]}_{row["StockLocId"]}",
                    Title = $"{row["StockNumber"]} {row["StockLocNumber"]}",
                    SubTitle = $"{row["StockName"]} {row["StockLocName"]}",
                };
                output.Add(item);
            }
            return output;
        }
        /// <summary>
        /// A keyword matching any of the four number or name columns of stock or location is
        /// grouped under "group1". Rows are sorted by stock number, then by location number.
        /// </summary>
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // The organization read from the scan head under "OrgId" limits every pair to the
            // stock-using org.
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FStockId AS StockId", "FStockIdNumber AS StockNumber", "FStockIdName AS StockName",
                    "FStockLocId AS StockLocId", "FStockLocIdNumber AS StockLocNumber", "FStockLocIdName AS StockLocName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FStockIdNumber", QueryType.Contains, keyword, orGroup: "group1"),
                    new QueryFilter("FStockIdName", QueryType.Contains, keyword, orGroup: "group1"),
                    new QueryFilter("FStockLocIdNumber", QueryType.Contains, keyword, orGroup: "group1"),
                    new QueryFilter("FStockLocIdName", QueryType.Contains, keyword, orGroup: "group1"),
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FStockIdNumber"),
                    new QueryOrder("FStockLocIdNumber")
                }
            };
        }

        /// <summary>
        /// Expects an id in the "stockId_locationId" form that GetLookupOutput builds. Each half
        /// becomes an equality filter on FStockId and FStockLocId.
        /// </summary>
        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
       

            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            // An id without "_" leaves expValues with a single element, so expValues[1] throws
            // IndexOutOfRangeException. A key of "100_" yields an empty location id.
            var expValues = id.Split("_");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FStockId AS StockId", "FStockIdNumber AS StockNumber", "FStockIdName AS StockName",
                    "FStockLocId AS StockLocId", "FStockLocIdNumber AS StockLocNumber", "FStockLocIdName AS StockLocName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FStockId", QueryType.Equals, expValues[0]),
                    new QueryFilter("FStockLocId", QueryType.Equals, expValues[1]),
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FStockIdNumber"),
                    new QueryOrder("FStockLocIdNumber")
                }
            };
        }

        /// <summary>
        /// Resolves a pair from a "stockNumber_locationNumber" string. It matches numbers, not
        /// internal ids, with exact equality on each part.
        /// </summary>
        protected override QueryBillParam CreateQueryCustomDataParam(long tranId, string filter)
        {
            var orgId = GetScanHeadOrgId(tranId, "OrgId");
            // Only the first two parts are used, so a number containing "_" is cut short:
            // "S_01_L02" becomes stock "S" and location "01". A string with no "_" makes
            // expValues[1] throw.
            var expValues = filter.Split("_");
            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string>()
                {
                    "FStockId AS StockId", "FStockIdNumber AS StockNumber", "FStockIdName AS StockName",
                    "FStockLocId AS StockLocId", "FStockLocIdNumber AS StockLocNumber", "FStockLocIdName AS StockLocName"
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FStockIdNumber", QueryType.Equals, expValues[0]),
                    new QueryFilter("FStockLocIdNumber", QueryType.Equals, expValues[1]),
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FStockIdNumber"),
                    new QueryOrder("FStockLocIdNumber")
                }
            };
        }
    }
}

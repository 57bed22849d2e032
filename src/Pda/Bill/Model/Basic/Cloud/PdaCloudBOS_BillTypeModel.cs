/*
 * Builds the two queries against the BOS_BillType form that feed the bill type lookup: one
 * searches by keyword, the other fetches a single entry by id. Both first read the scan head's
 * organization and bill type for the transaction. They then keep only bill types whose owning form
 * number equals that bill type and whose FForbidStatus is A, sorted by FNumber. Both return the
 * same three columns, so search results and single fetches have one row shape.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Model;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 单据类型
    /// </summary>
    public class PdaCloudBOS_BillTypeModel : PdaCloudBasicLookupModel
    {
        public PdaCloudBOS_BillTypeModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }
        protected override string FormId => "BOS_BillType";
        protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
        {
            // GetScanHeadOrgId is called but its return value is not kept; the bill type read next
            // is what narrows the rows.
            GetScanHeadOrgId(tranId, "OrgId", true);
            var billType = GetScanHeadBillType(tranId);

            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string> { "FBILLTYPEID AS FID ", "FNumber AS FNumber", "FName AS FName" },
                Filters = new List<QueryFilter>
                {
                    new QueryFilter("FBillFormID.FNumber", QueryType.Equals, billType),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FNumber", QueryType.Contains, keyword,"group1") ,
                    new QueryFilter("FName", QueryType.Contains, keyword,"group1") ,
                },
                Orders = new List<QueryOrder>
                {
                    new QueryOrder("FNumber")
                }
            };
        }

        protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
        {
            GetScanHeadOrgId(tranId, "OrgId", true);
            var billType = GetScanHeadBillType(tranId);

            return new QueryBillParam
            {
                FormId = FormId,
                FieldKeys = new List<string> { "FBILLTYPEID AS FID ", "FNumber AS FNumber", "FName AS FName" },
                Filters = new List<QueryFilter>
                {
                    new QueryFilter("FBillFormID.FNumber", QueryType.Equals, billType),
                    new QueryFilter("FForbidStatus", QueryType.Equals, "A"),
                    new QueryFilter("FBILLTYPEID", QueryType.Equals, id) ,
                },
                Orders = new List<QueryOrder>
                {
                    new QueryOrder("FNumber")
                }
            };
        }
    }
}

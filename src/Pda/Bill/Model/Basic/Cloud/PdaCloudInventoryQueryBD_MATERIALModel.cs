/*
 * Narrows the shared cloud basic-data lookup to materials of a single organization. Both keyword
 * search and single-record fetch pass through WithOrg. WithOrg returns the material internal id as
 * FID, plus number and name, and filters on the use organization read from the scan head for the
 * current ModelKey.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// 库存查询的物料(InventoryQuery_BD_MATERIAL): ERP 物料, 限库存查询当前组织; FID 为物料内码
/// </summary>
public class PdaCloudInventoryQueryBD_MATERIALModel : PdaCloudBasicLookupModel, IPdaInventoryQueryBasicLookupModel
{
    public PdaCloudInventoryQueryBD_MATERIALModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
        : base(serviceProvider, k3CloudInterface)
    { }

    protected override string FormId => "BD_MATERIAL";

    public override string LookupKey => "InventoryQuery_BD_MATERIAL";

    /// <summary>
    /// Must be set before any query runs, because WithOrg uses it to find the scan head
    /// organization.
    /// </summary>
    public string ModelKey { get; set; }

    private QueryBillParam WithOrg(long tranId, QueryBillParam param)
    {
        param.FieldKeys = ["FMATERIALID AS FID", "FNumber AS FNumber", "FName AS FName"];
        // The base filter on FID is dropped here, and the single-record fetch adds the id match
        // back on FMATERIALID.
        param.Filters.RemoveAll(r => r.FieldKey == "FID");
        param.Filters.Add(new QueryFilter("FUseOrgId", QueryType.Equals, PdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider)));
        return param;
    }

    protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword) => WithOrg(tranId, base.CreateQueryBasicDataParam(tranId, keyword));

    protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
    {
        var param = WithOrg(tranId, base.CreateGetBasicDataParam(tranId, id));
        param.Filters.Add(new QueryFilter("FMATERIALID", QueryType.Equals, id));
        return param;
    }
}

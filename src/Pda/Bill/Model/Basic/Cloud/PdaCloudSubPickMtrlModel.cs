/*
 * Configures how bills of form SUB_PickMtrl are read as a source bill: the header and entry fields
 * to query and their aliases, the field holding the stock organization, and the fields a search
 * may filter on. GetLookupOutput turns result rows into picker entries by reading columns under
 * those header aliases.
 */
using System.Data;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

public class PdaCloudSubPickMtrlModel : PdaCloudSourceBillModel
{
    /// <summary>
    /// GetLookupOutput reads SourceBillId, SourceBillNo, SubReqBillNo and ProductMaterialName by
    /// these alias names, so renaming one here means that row lookup fails.
    /// </summary>
    public override List<string> HeadSelect { get; } =
    [
        "FID AS SourceBillId",
        "FBillNo AS SourceBillNo",
        "FSubReqBillNo AS SubReqBillNo",
        "FStockOrgId AS OrgId",
        "FStockOrgId.FNumber AS OrgNumber",
        "FStockOrgId.FName AS OrgName",
        "FParentMaterialId AS ProductMaterialId",
        "FParentMaterialId.FNumber AS ProductMaterialNumber",
        "FParentMaterialId.FName AS ProductMaterialName"
    ];
    /// <summary>
    /// MaterialId comes from the material's FMasterId, not its own id, and the quantity exposed as
    /// Qty is FActualQty.
    /// </summary>
    public override List<string> DetailSelect { get; } =
    [
        "FID AS SourceBillId",
        "FEntity_FEntryID AS SourceBillEntryId",
        "FEntity_FSeq AS SourceBillEntrySeq",
        "FBillNo AS SourceBillNo",
        "FStockId AS StockId",
        "FStockId.FNumber AS StockNumber",
        "FStockId.FName AS StockName",
        "FStockLocId AS StockLocId",
        "FStockLocId.FNumber AS StockLocNumber",
        "FStockLocId.FName AS StockLocName",
        "FMaterialId.FMasterId AS MaterialId",
        "FMaterialId.FNumber AS MaterialNumber",
        "FMaterialId.FName AS MaterialName",
        "FMaterialId.FSpecification AS MaterialSpec",
        "FLOT.FNumber AS BatchNo",
        "FUnitID AS UnitId",
        "FUnitID.FNumber AS UnitNumber",
        "FUnitID.FName AS UnitName",
        "FActualQty AS Qty"
    ];
    public PdaCloudSubPickMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) :
        base(serviceProvider, k3CloudInterface)
    {
    }

    protected override string SourceFormId => "SUB_PickMtrl";
    protected override string TargetFormId => "";
    protected override string RuleId => "";
    protected override string SourceFormOrgIdFieldKey => "FStockOrgId";
    /// <summary>
    /// Searches can match on either the bill number or the sub-requisition bill number.
    /// </summary>
    public override List<string> FilterFieldKeys => ["FBillNo", "FSubReqBillNo"];
    public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        var list = new List<PdaLookupOutput>();
        foreach (DataRow row in table.Rows)
        {
            // A row with SubReqBillNo "R1" and ProductMaterialName "Frame" gets SubTitle
            // "R1-Frame"; a DBNull value formats as empty text.
            var lookup = new PdaLookupOutput
            {
                Key = $"{row["SourceBillId"]}",
                Title = $"{row["SourceBillNo"]}",
                SubTitle = $"{row["SubReqBillNo"]}-{row["ProductMaterialName"]}",
            };
            list.Add(lookup);
        }
        return list;
    }
}

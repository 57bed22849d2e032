/*
 * Configures the shared source-bill lookup for pushing sales orders (SAL_SaleOrder) down to sales
 * out-stock bills with rule SaleOrder-OutStock, filtered by sales org. The base class runs the
 * head and detail queries built from these lists.
 */
namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// PDA 云ERP_销售订单下推销售出库(源单选择)
/// </summary>
public class PdaCloudSalSaleOrder_SalOutStockModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : PdaCloudSourceBillModel(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// The customer comes from FCustId on the sales order head and is aliased to CustomerId, like
    /// the customer fields of the other sales models.
    /// </summary>
    public override List<string> HeadSelect { get; } =
    [
        "FID AS SourceBillId",
        "FBillNo AS SourceBillNo",
        "FDate",
        "FCustId AS CustomerId",
        "FCustId.FNumber AS CustomerNumber",
        "FCustId.FName AS CustomerName",
        "FSaleOrgId AS OrgId",
        "FSaleOrgId.FNumber AS OrgNumber",
        "FSaleOrgId.FName AS OrgName"
    ];

    /// <summary>
    /// Entry keys use the FSaleOrderEntry entry, not FEntity. No stock fields are selected, so the
    /// detail rows have no StockId.
    /// </summary>
    public override List<string> DetailSelect { get; } =
    [
        "FID AS SourceBillId",
        "FSaleOrderEntry_FEntryID AS SourceBillEntryId",
        "FSaleOrderEntry_FSeq AS SourceBillEntrySeq",
        "FBillNo AS SourceBillNo",
        "FMaterialId.FMasterId AS MaterialId",
        "FMaterialId.FNumber AS MaterialNumber",
        "FMaterialId.FName AS MaterialName",
        "FMaterialId.FSpecification AS MaterialSpec",
        "FLot.FNumber AS BatchNo",
        "FUnitID AS UnitId",
        "FUnitID.FNumber AS UnitNumber",
        "FUnitID.FName AS UnitName",
        "_Qty_ AS Qty"
    ];

    /// <summary>
    /// LookupKey becomes SAL_SaleOrder_SAL_OUTSTOCK(SaleOrder-OutStock).
    /// </summary>
    protected override string SourceFormId => "SAL_SaleOrder";
    protected override string TargetFormId => "SAL_OUTSTOCK";
    protected override string RuleId => "SaleOrder-OutStock";
    /// <summary>
    /// Sales orders are limited to the sales org that matches the scan head's OrgId.
    /// </summary>
    protected override string SourceFormOrgIdFieldKey => "FSaleOrgId";
}

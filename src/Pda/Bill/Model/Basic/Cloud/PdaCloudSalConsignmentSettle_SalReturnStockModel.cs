/*
 * Configures the shared source-bill lookup for pushing consignment settlement bills
 * (SAL_ConsignmentSettle) down to sales return stock bills. It uses rule
 * ConsignmentSettle-ReturnStock and filters by the sales org, and the base class builds and runs
 * every query from these field lists.
 */
namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// PDA 云ERP_寄售结算单下推销售退货(源单选择)
/// </summary>
public class PdaCloudSalConsignmentSettle_SalReturnStockModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : PdaCloudSourceBillModel(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// The SourceBillId and SourceBillNo aliases are required, because the base class deduplicates
    /// head rows on SourceBillId and builds each lookup item's key, title and FDate subtitle from
    /// these columns.
    /// </summary>
    public override List<string> HeadSelect { get; } =
    [
        "FID AS SourceBillId",
        "FBillNo AS SourceBillNo",
        "FDate",
        "FCustomerID AS CustomerId",
        "FCustomerID.FNumber AS CustomerNumber",
        "FCustomerID.FName AS CustomerName",
        "FSaleOrgId AS OrgId",
        "FSaleOrgId.FNumber AS OrgNumber",
        "FSaleOrgId.FName AS OrgName"
    ];

    /// <summary>
    /// Entry fields come from the FEntity entry. No stock fields are selected here, so the detail
    /// table has no StockId column.
    /// </summary>
    public override List<string> DetailSelect { get; } =
    [
        "FID AS SourceBillId",
        "FEntity_FEntryID AS SourceBillEntryId",
        "FEntity_FSeq AS SourceBillEntrySeq",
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
    /// The source form, target form and rule together make LookupKey, giving
    /// SAL_ConsignmentSettle_SAL_RETURNSTOCK(ConsignmentSettle-ReturnStock).
    /// </summary>
    protected override string SourceFormId => "SAL_ConsignmentSettle";
    protected override string TargetFormId => "SAL_RETURNSTOCK";
    protected override string RuleId => "ConsignmentSettle-ReturnStock";
    /// <summary>
    /// This field is compared with the scan head's OrgId when the base class builds each query.
    /// </summary>
    protected override string SourceFormOrgIdFieldKey => "FSaleOrgId";
}

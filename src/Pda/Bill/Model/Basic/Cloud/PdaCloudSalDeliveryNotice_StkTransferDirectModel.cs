/*
 * Configures the shared source-bill lookup for pushing delivery notices (SAL_DELIVERYNOTICE) down
 * to direct transfer bills (STK_TransferDirect) with rule DeliveryNotice-StkTransferDirect. Its
 * field lists and org field match the out-stock model, so only the target form and rule differ.
 */
namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// PDA 云ERP_发货通知单下推直接调拨(源单选择)
/// </summary>
public class PdaCloudSalDeliveryNotice_StkTransferDirectModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : PdaCloudSourceBillModel(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// Head columns alias the customer and delivery org to CustomerId and OrgId. SourceBillId and
    /// SourceBillNo are needed by the base class for deduplication and lookup output.
    /// </summary>
    public override List<string> HeadSelect { get; } =
    [
        "FID AS SourceBillId",
        "FBillNo AS SourceBillNo",
        "FDate",
        "FCustomerID AS CustomerId",
        "FCustomerID.FNumber AS CustomerNumber",
        "FCustomerID.FName AS CustomerName",
        "FDeliveryOrgID AS OrgId",
        "FDeliveryOrgID.FNumber AS OrgNumber",
        "FDeliveryOrgID.FName AS OrgName"
    ];

    /// <summary>
    /// Detail rows come from the FEntity entry and carry the stock, lot and unit of each line, one
    /// row per entry.
    /// </summary>
    public override List<string> DetailSelect { get; } =
    [
        "FID AS SourceBillId",
        "FEntity_FEntryID AS SourceBillEntryId",
        "FEntity_FSeq AS SourceBillEntrySeq",
        "FBillNo AS SourceBillNo",
        "FMaterialID.FMasterId AS MaterialId",
        "FMaterialID.FNumber AS MaterialNumber",
        "FMaterialID.FName AS MaterialName",
        "FMaterialID.FSpecification AS MaterialSpec",
        "FStockID AS StockId",
        "FStockID.FNumber AS StockNumber",
        "FStockID.FName AS StockName",
        "FLot.FNumber AS BatchNo",
        "FUnitID AS UnitId",
        "FUnitID.FNumber AS UnitNumber",
        "FUnitID.FName AS UnitName",
        "_Qty_ AS Qty"
    ];

    /// <summary>
    /// LookupKey becomes SAL_DELIVERYNOTICE_STK_TransferDirect(DeliveryNotice-StkTransferDirect),
    /// distinct from the out-stock variant of the same source form.
    /// </summary>
    protected override string SourceFormId => "SAL_DELIVERYNOTICE";
    protected override string TargetFormId => "STK_TransferDirect";
    protected override string RuleId => "DeliveryNotice-StkTransferDirect";
    /// <summary>
    /// The delivery org is matched against the current scan head org. Without a head org, notices
    /// of every org are returned.
    /// </summary>
    protected override string SourceFormOrgIdFieldKey => "FDeliveryOrgID";
}

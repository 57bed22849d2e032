/*
 * Configures the shared source-bill lookup for pushing return notices (SAL_RETURNNOTICE) down to
 * sales return stock bills with rule SalReturnNotice-SalReturnStock. Customer and org come from
 * the return-specific head fields.
 */
namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// PDA 云ERP_退货通知单下推销售退货(源单选择)
/// </summary>
public class PdaCloudSalReturnNotice_SalReturnStockModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : PdaCloudSourceBillModel(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// The returning customer (FRetcustId) and return org (FRetorgId) are aliased to CustomerId and
    /// OrgId, so callers see the same column names as the other sales models.
    /// </summary>
    public override List<string> HeadSelect { get; } =
    [
        "FID AS SourceBillId",
        "FBillNo AS SourceBillNo",
        "FDate",
        "FRetcustId AS CustomerId",
        "FRetcustId.FNumber AS CustomerNumber",
        "FRetcustId.FName AS CustomerName",
        "FRetorgId AS OrgId",
        "FRetorgId.FNumber AS OrgNumber",
        "FRetorgId.FName AS OrgName"
    ];

    /// <summary>
    /// Units come from FStockUnitID rather than FUnitID, so UnitId, UnitNumber and UnitName are the
    /// line's stock unit. Stock and lot are included per entry.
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
        "FStockId AS StockId",
        "FStockId.FNumber AS StockNumber",
        "FStockId.FName AS StockName",
        "FLot.FNumber AS BatchNo",
        "FStockUnitID AS UnitId",
        "FStockUnitID.FNumber AS UnitNumber",
        "FStockUnitID.FName AS UnitName",
        "_Qty_ AS Qty"
    ];

    /// <summary>
    /// LookupKey is SAL_RETURNNOTICE_SAL_RETURNSTOCK(SalReturnNotice-SalReturnStock).
    /// </summary>
    protected override string SourceFormId => "SAL_RETURNNOTICE";
    protected override string TargetFormId => "SAL_RETURNSTOCK";
    protected override string RuleId => "SalReturnNotice-SalReturnStock";
    /// <summary>
    /// The return org is compared with the scan head's OrgId to limit the notices listed.
    /// </summary>
    protected override string SourceFormOrgIdFieldKey => "FRetorgId";
}

/*
 * Describes one source-bill query as SQL text, built around ICStockBill v1 and its entries u1. It
 * holds head and detail column lists, a FROM clause of joins and a WHERE filter, all set when the
 * object is created. Column aliases such as SourceBillId, SupplierId and Qty rename the selected
 * values. The detail list adds the entry id, material, unit and remaining quantity. BillLink pairs
 * source key 1 with destination key 1 and Rob -1, while the filter only admits bills with v1.FROB
 * = 1 and v1.FTranType = 1.
 */
using System;
using Furion;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise1_1RedModel : PdaWiseSourceBillModel
{
    /// <summary>
    /// Key 1_1Red; its two numeric parts repeat the SourceKey and DestKey of BillLink.
    /// </summary>
    public override string LookupKey { get; } = "1_1Red";

    /// <summary>
    /// One row per bill. The supplier columns come from t4, which Form reaches through an INNER
    /// JOIN on v1.FSupplyID, so a bill whose supplier id is 0 or has no match is dropped rather
    /// than returned with empty supplier fields.
    /// </summary>
    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t4.FItemID AS SupplierId", "t4.FNumber AS SupplierNumber", "t4.FName AS SupplierName" // 供应商

    };

    /// <summary>
    /// Qty is the entry's auxiliary quantity minus what is already committed; for example, 10 minus
    /// 4 leaves 6 open. Material comes from t13 and unit from t17, both inner-joined on the entry.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "u1.FEntryID AS SourceBillEntryId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t13.FItemId AS MaterialId", "t13.FNumber AS MaterialNumber", "t13.FName AS MaterialName", "t13.FModel AS MaterialSpec" // 物料
        , "t17.FItemId AS UnitId", "t17.FNumber AS UnitNumber", "t17.FName AS UnitName", "u1.FMTONo AS FMTONo", "u1.FAuxQty - FAuxCommitQty AS Qty", // 计量单位
    };

    /// <summary>
    /// Every join carries an id &lt;&gt; 0 test, so a zero foreign key finds no row. Under INNER
    /// JOIN the entry then vanishes from the result; under LEFT OUTER JOIN its columns come back
    /// NULL. Only t4, t13 and t17 are read by the select lists, but the other inner joins, such as
    /// t_Stock t7, t_User t10, unit t30 and plan mode t123, still remove entries that lack a match.
    /// </summary>
    protected override string Form { get; } = @"
    ICStockBill v1
    INNER JOIN ICStockBillEntry u1 ON v1.FInterID = u1.FInterID AND u1.FInterID <> 0
    INNER JOIN t_Supplier t4 ON v1.FSupplyID = t4.FItemID AND t4.FItemID <> 0
    INNER JOIN t_Stock t7 ON u1.FDCStockID = t7.FItemID AND t7.FItemID <> 0
    LEFT OUTER JOIN t_Emp t8 ON v1.FFManagerID = t8.FItemID AND t8.FItemID <> 0
    LEFT OUTER JOIN t_Emp t9 ON v1.FSManagerID = t9.FItemID AND t9.FItemID <> 0
    INNER JOIN t_User t10 ON v1.FBillerID = t10.FUserID AND t10.FUserID <> 0
    INNER JOIN t_ICItem t13 ON u1.FItemID = t13.FItemID AND t13.FItemID <> 0
    INNER JOIN t_MeasureUnit t17 ON u1.FUnitID = t17.FItemID AND t17.FItemID <> 0
    LEFT OUTER JOIN t_User t24 ON v1.Fcheckerid = t24.FUserID AND t24.FUserID <> 0
    INNER JOIN t_MeasureUnit t30 ON t13.FUnitID = t30.FItemID AND t30.FItemID <> 0
    LEFT OUTER JOIN v_ICTransType t70 ON u1.FSourceTranType = t70.FID AND t70.FID <> 0
    LEFT OUTER JOIN t_AuxItem t101 ON u1.FAuxPropID = t101.FItemid AND t101.FItemid <> 0
    LEFT OUTER JOIN ICVoucherTpl t23 ON v1.FPlanVchTplID = t23.FInterID AND t23.FInterID <> 0
    LEFT OUTER JOIN ICVoucherTpl t25 ON v1.FActualVchTplID = t25.FInterID AND t25.FInterID <> 0
    LEFT OUTER JOIN t_Department t103 ON v1.FDeptID = t103.FItemID AND t103.FItemID <> 0
    LEFT OUTER JOIN t_Emp t104 ON v1.FEmpID = t104.FItemID AND t104.FItemID <> 0
    LEFT OUTER JOIN t_Emp t105 ON v1.FManagerID = t105.FItemID AND t105.FItemID <> 0
    LEFT OUTER JOIN t_Account t13_1 ON v1.FCussentAcctID = t13_1.FAccountID AND t13_1.FAccountID <> 0
    LEFT OUTER JOIN t_MeasureUnit t500 ON t13.FStoreUnitID = t500.FItemID AND t500.FItemID <> 0
    LEFT OUTER JOIN t_Currency t503 ON v1.FCurrencyID = t503.FCurrencyID AND t503.FCurrencyID <> 0
    LEFT OUTER JOIN t_StockPlace t510 ON u1.FDCSPID = t510.FSPID AND t510.FSPID <> 0
    LEFT OUTER JOIN t_SubMessage t6 ON v1.FPOStyle = t6.FInterID AND t6.FInterID <> 0
    LEFT OUTER JOIN ZPStockBill t523 ON v1.FInterID = t523.FRelateBillInterID AND t523.FRelateBillInterID <> 0
    LEFT OUTER JOIN t_SonCompany t550 ON v1.FRelateBrID = t550.FItemID AND t550.FItemID <> 0
    LEFT OUTER JOIN t_MeasureUnit t552 ON t13.FSecUnitID = t552.FItemID AND t552.FItemID <> 0
    LEFT OUTER JOIN t_SonCompany t560 ON v1.FBrID = t560.FItemID AND t560.FItemID <> 0
    INNER JOIN t_SubMessage t123 ON u1.FPlanMode = t123.FInterID AND t123.FInterID <> 0
    LEFT OUTER JOIN t_Submessage tPOMode ON v1.FPOMode = tPOMode.FInterID AND tPOMode.FInterID <> 0
    LEFT OUTER JOIN t_SubMessage tq224 ON u1.FChkPassItem = tq224.FInterID AND tq224.FInterID <> 0
    LEFT OUTER JOIN t_PayColCondition t_Pay ON v1.FPayCondition = t_Pay.FID AND t_Pay.FID <> 0
    LEFT OUTER JOIN t_RP_ReconPlatform Recon ON u1.FInterID = Recon.FInterID AND Recon.FInterID <> 0 AND u1.FEntryID = Recon.FEntryID AND Recon.FType = 2
    LEFT OUTER JOIN t_User t999 ON v1.FBillReviewer = t999.FUserID AND t999.FUserID <> 0
    LEFT OUTER JOIN t_ICItem t1135 ON u1.FItemID = t1135.FItemID AND t1135.FItemID <> 0
";

    /// <summary>
    /// An entry passes only while u1.FQty exceeds u1.FCommitQty, so 10 against 10 is excluded while
    /// 10 against 4 stays. Bills with FPOMode 36681 are excluded outright.
    /// </summary>
    protected override string Where { get; } = @"
    (
        v1.FROB = 1
        AND u1.FQty > u1.FCommitQty
        AND v1.FPOMode <> 36681
    )
    AND v1.FTranType = 1
";

    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "1",
        SourceTitle = string.Empty,
        DestKey = "1",
        DestTitle = string.Empty,
        Rob = -1,
    };

    /// <summary>
    /// Hands the service provider to the base class and adds no setup of its own.
    /// </summary>
    public PdaWise1_1RedModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

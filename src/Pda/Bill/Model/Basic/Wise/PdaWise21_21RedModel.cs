/*
 * Builds the query description for key 21 source bills from ICStockBill v1 and entry rows u1,
 * linked to the same key 21 as destination with Rob -1. The head list exposes customer fields, and
 * the detail list adds entry id, material, unit and open quantity. Form and Where restrict which
 * rows come back. All six pieces are read-only values set when the object is created, so each
 * instance returns the same SQL text.
 */
using System;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise21_21RedModel : PdaWiseSourceBillModel
{
    /// <summary>
    /// Key 21_21Red; the numbers repeat BillLink's SourceKey and DestKey.
    /// </summary>
    public override string LookupKey { get; } = "21_21Red";

    /// <summary>
    /// Customer fields are read from t4, a t_Organization row matched on v1.FSupplyID. Because that
    /// join is INNER with t4.FItemID &lt;&gt; 0, a bill without such an organization yields no head
    /// row.
    /// </summary>
    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t4.FItemID AS CustomerId", "t4.FNumber AS CustomerNumber", "t4.FName AS CustomerName" // 客户
    };

    /// <summary>
    /// Material comes from t14 and unit from t17. Qty is FAuxQty less FAuxCommitQty, so 12 entered
    /// with 5 committed shows 7.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "u1.FEntryID AS SourceBillEntryId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t14.FItemId AS MaterialId", "t14.FNumber AS MaterialNumber", "t14.FName AS MaterialName", "t14.FModel AS MaterialSpec" // 物料
        , "t17.FItemId AS UnitId", "t17.FNumber AS UnitNumber", "t17.FName AS UnitName", "u1.FMTONo AS FMTONo", "u1.FAuxQty - FAuxCommitQty AS Qty", // 计量单位
    };

    /// <summary>
    /// Several inner joins each drop an entry whose key is 0 or has no match: t8 stock, t11 biller,
    /// t14 material, t17 and t30 units, and t123 plan mode. The left outer joins, including
    /// rtl_vip, Rtl_WorkShift and Recon limited to FType 1, only add nullable columns and never
    /// remove entries. A left join that matches several rows would repeat the entry.
    /// </summary>
    protected override string Form { get; } = @"
    ICStockBill v1
    INNER JOIN ICStockBillEntry u1 ON v1.FInterID = u1.FInterID AND u1.FInterID <> 0
    INNER JOIN t_Organization t4 ON v1.FSupplyID = t4.FItemID AND t4.FItemID <> 0
    LEFT OUTER JOIN t_SubMessage t7 ON v1.FSaleStyle = t7.FInterID AND t7.FInterID <> 0
    INNER JOIN t_Stock t8 ON u1.FDCStockID = t8.FItemID AND t8.FItemID <> 0
    LEFT OUTER JOIN t_Emp t9 ON v1.FFManagerID = t9.FItemID AND t9.FItemID <> 0
    LEFT OUTER JOIN t_Emp t10 ON v1.FSManagerID = t10.FItemID AND t10.FItemID <> 0
    INNER JOIN t_User t11 ON v1.FBillerID = t11.FUserID AND t11.FUserID <> 0
    INNER JOIN t_ICItem t14 ON u1.FItemID = t14.FItemID AND t14.FItemID <> 0
    INNER JOIN t_MeasureUnit t17 ON u1.FUnitID = t17.FItemID AND t17.FItemID <> 0
    LEFT OUTER JOIN t_User t24 ON v1.Fcheckerid = t24.FUserID AND t24.FUserID <> 0
    INNER JOIN t_MeasureUnit t30 ON t14.FUnitID = t30.FItemID AND t30.FItemID <> 0
    LEFT OUTER JOIN t_SubMessage t40 ON v1.FMarketingStyle = t40.FInterID AND t40.FInterID <> 0
    LEFT OUTER JOIN v_ICTransType t70 ON u1.FSourceTranType = t70.FID AND t70.FID <> 0
    LEFT OUTER JOIN ICVoucherTpl t16 ON v1.FPlanVchTplID = t16.FInterID AND t16.FInterID <> 0
    LEFT OUTER JOIN ICVoucherTpl t13 ON v1.FActualVchTplID = t13.FInterID AND t13.FInterID <> 0
    LEFT OUTER JOIN t_Department t105 ON v1.FDeptID = t105.FItemID AND t105.FItemID <> 0
    LEFT OUTER JOIN t_Emp t106 ON v1.FEmpID = t106.FItemID AND t106.FItemID <> 0
    LEFT OUTER JOIN t_Emp t107 ON v1.FManagerID = t107.FItemID AND t107.FItemID <> 0
    LEFT OUTER JOIN t_AuxItem t112 ON u1.FAuxPropID = t112.FItemid AND t112.FItemid <> 0
    LEFT OUTER JOIN t_MeasureUnit t500 ON t14.FStoreUnitID = t500.FItemID AND t500.FItemID <> 0
    LEFT OUTER JOIN t_Currency t503 ON v1.FCurrencyID = t503.FCurrencyID AND t503.FCurrencyID <> 0
    LEFT OUTER JOIN t_StockPlace t510 ON u1.FDCSPID = t510.FSPID AND t510.FSPID <> 0
    LEFT OUTER JOIN ZPStockBill t523 ON v1.FInterID = t523.FRelateBillInterID AND t523.FRelateBillInterID <> 0
    LEFT OUTER JOIN t_SonCompany t550 ON v1.FRelateBrID = t550.FItemID AND t550.FItemID <> 0
    LEFT OUTER JOIN t_MeasureUnit t552 ON t14.FSecUnitID = t552.FItemID AND t552.FItemID <> 0
    LEFT OUTER JOIN t_SonCompany t560 ON v1.FBrID = t560.FItemID AND t560.FItemID <> 0
    LEFT OUTER JOIN rtl_vip t650 ON v1.FVIPCardId = t650.Fid AND t650.Fid <> 0
    LEFT OUTER JOIN Rtl_WorkShift t651 ON v1.FWorkShiftID = t651.FID AND t651.FID <> 0
    INNER JOIN t_SubMessage t123 ON u1.FPlanMode = t123.FInterID AND t123.FInterID <> 0
    LEFT OUTER JOIN t_Organization t44 ON v1.FConsignee = t44.FItemID AND t44.FItemID <> 0
    LEFT OUTER JOIN t_SubMessage tVMI ON u1.FIsVMI = tVMI.FInterID AND tVMI.FInterID <> 0
    LEFT OUTER JOIN t_Supplier tSup ON u1.FEntrySupply = tSup.FItemID AND tSup.FItemID <> 0
    LEFT OUTER JOIN t_SubMessage tq224 ON u1.FChkPassItem = tq224.FInterID AND tq224.FInterID <> 0
    LEFT OUTER JOIN t_User tcf ON v1.FConfirmer = tcf.FUserID AND tcf.FUserID <> 0
    LEFT OUTER JOIN t_PayColCondition t_Pay ON v1.FPayCondition = t_Pay.FID AND t_Pay.FID <> 0
    LEFT OUTER JOIN t_RP_ReconPlatform Recon ON u1.FInterID = Recon.FInterID AND Recon.FInterID <> 0 AND u1.FEntryID = Recon.FEntryID AND Recon.FType = 1
    LEFT OUTER JOIN t_User t999 ON v1.FBillReviewer = t999.FUserID AND t999.FUserID <> 0
    LEFT OUTER JOIN t_ICItem t1324 ON u1.FItemID = t1324.FItemID AND t1324.FItemID <> 0
";

    /// <summary>
    /// Besides requiring FROB = 1 and FTranType 21, an entry is kept only when its bill status is 1
    /// or 2 and FQty is above FCommitQty. A fully committed entry, say 8 of 8, drops out.
    /// </summary>
    protected override string Where { get; } = @"
    (
        v1.FROB = 1
        AND v1.FStatus in(1, 2)
        AND u1.FQty > u1.FCommitQty
    )
    AND v1.FTranType = 21
";

    /// <summary>
    /// SourceKey and DestKey are both 21, and both titles are left empty.
    /// </summary>
    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "21",
        SourceTitle = string.Empty,
        DestKey = "21",
        DestTitle = string.Empty,
        Rob = -1,
    };

    /// <summary>
    /// Only forwards the service provider to the base constructor.
    /// </summary>
    public PdaWise21_21RedModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

/*
 * Defines the key 24 source-bill query over ICStockBill v1 and entries u1. The department is the
 * head party, and the filter also checks the production order linked to each entry. HeadSelect and
 * DetailSelect name the output columns, Form supplies the joins they draw on, and Where narrows
 * the rows. BillLink maps key 24 back to 24 with Rob -1.
 */
using System;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise24_24RedModel : PdaWiseSourceBillModel
{
    public override string LookupKey { get; } = "24_24Red";

    /// <summary>
    /// DepartmentId and its number and name come from t4 through a LEFT OUTER JOIN. A bill with no
    /// department therefore still appears, with these three columns NULL.
    /// </summary>
    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t4.FItemID AS DepartmentId", "t4.FNumber AS DepartmentNumber", "t4.FName AS DepartmentName" // 部门

    };

    /// <summary>
    /// Unit t16 is left-joined, so UnitId can be NULL, while material from inner-joined t13 is
    /// always present. Qty here qualifies both quantities with u1.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "u1.FEntryID AS SourceBillEntryId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t13.FItemId AS MaterialId", "t13.FNumber AS MaterialNumber", "t13.FName AS MaterialName", "t13.FModel AS MaterialSpec" // 物料
        , "t16.FItemId AS UnitId", "t16.FNumber AS UnitNumber", "t16.FName AS UnitName", "u1.FMTONo AS FMTONo", "u1.FAuxQty - u1.FAuxCommitQty AS Qty", // 计量单位
    };

    /// <summary>
    /// tic links each entry to ICMO through u1.FICMOInterID. It adds no output columns, but Where
    /// reads its FFinClosed, FInterID and FStatus. The stock join uses u1.FSCStockID and is INNER,
    /// as are t3 on FPurposeID and t11 on the biller.
    /// </summary>
    protected override string Form { get; } = @"
 ICStockBill v1 
 INNER JOIN ICStockBillEntry u1  ON     v1.FInterID = u1.FInterID   AND u1.FInterID <>0 
 LEFT OUTER JOIN t_Department t4 ON     v1.FDeptID = t4.FItemID   AND t4.FItemID <>0 
 INNER JOIN t_SubMessage t3 ON     v1.FPurposeID = t3.FInterID   AND t3.FInterID <>0 
 INNER JOIN t_Stock t8 ON     u1.FSCStockID = t8.FItemID   AND t8.FItemID <>0 
 LEFT OUTER JOIN t_Emp t9 ON     v1.FSManagerID = t9.FItemID   AND t9.FItemID <>0 
 LEFT OUTER JOIN t_Emp t10 ON     v1.FFManagerID = t10.FItemID   AND t10.FItemID <>0 
 INNER JOIN t_User t11 ON     v1.FBillerID = t11.FUserID   AND t11.FUserID <>0 
 INNER JOIN t_ICItem t13 ON     u1.FItemID = t13.FItemID   AND t13.FItemID <>0 
 LEFT OUTER JOIN vw_ic_cbcostobj t2 ON     u1.FCostObjID = t2.FItemID   AND t2.FItemID <>0 
 LEFT OUTER JOIN t_MeasureUnit t16 ON     u1.FUnitID = t16.FItemID   AND t16.FItemID <>0 
 LEFT OUTER JOIN t_MeasureUnit t23 ON     t13.FUnitID = t23.FItemID   AND t23.FItemID <>0 
 LEFT OUTER JOIN t_User t24 ON     v1.Fcheckerid = t24.FUserID   AND t24.FUserID <>0 
 LEFT OUTER JOIN t_MeasureUnit t30 ON     t13.FUnitID = t30.FMeasureUnitID   AND t30.FMeasureUnitID <>0 
 LEFT OUTER JOIN t_AuxItem t34 ON     u1.FAuxPropID = t34.FItemid   AND t34.FItemid <>0 
 LEFT OUTER JOIN ICMO tic ON   u1.FICMOInterID = tic.FInterID  AND tic.FInterID<>0 
 LEFT OUTER JOIN v_ICTransType t70 ON     u1.FSourceTranType = t70.FID   AND t70.FID <>0 
 LEFT OUTER JOIN t_Account t20 ON     v1.FAcctID = t20.FAccountID   AND t20.FAccountID <>0 
 LEFT OUTER JOIN ICVoucherTpl t14 ON     v1.FPlanVchTplID = t14.FInterID   AND t14.FInterID <>0 
 LEFT OUTER JOIN ICVoucherTpl t15 ON     v1.FActualVchTplID = t15.FInterID   AND t15.FInterID <>0 
 LEFT OUTER JOIN cbCostObjGroup t200 ON     u1.FCostObjGroupID = t200.FItemID   AND t200.FItemID <>0 
 LEFT OUTER JOIN t_subMessage t202 ON     u1.FReProduceType = t202.FInterID   AND t202.FInterID <>0 
 LEFT OUTER JOIN t_MeasureUnit t500 ON     t13.FStoreUnitID = t500.FItemID   AND t500.FItemID <>0 
 LEFT OUTER JOIN t_Currency t503 ON     v1.FCurrencyID = t503.FCurrencyID   AND t503.FCurrencyID <>0 
 LEFT OUTER JOIN t_StockPlace t510 ON     u1.FDCSPID = t510.FSPID   AND t510.FSPID <>0 
 LEFT OUTER JOIN t_MeasureUnit t512 ON     t13.FSecUnitID = t512.FItemID   AND t512.FItemID <>0 
 LEFT OUTER JOIN t_Base_CostCenter cc ON   u1.FCostCenterID = cc.FItemID  AND cc.FItemID<>0 
 LEFT OUTER JOIN ICStockBill TStockBill ON   u1.FInStockID = TStockBill.FInterID  AND TStockBill.FInterID<>0 
 LEFT OUTER JOIN t_Item t10000 ON   v1.FHeadSelfB0434 = t10000.FItemID  AND t10000.FItemID<>0 
";

    /// <summary>
    /// The base conditions are FROB = 1, status 1 or 2, FQty above FCommitQty and FTranType 24.
    /// Beyond these, an entry whose linked ICMO has a nonzero FFinClosed is dropped. The low bit of
    /// the ClosedMOSetting profile value then decides the rest. With bit 1, entries whose ICMO has
    /// FStatus 3 are also dropped, and entries without an ICMO pass. With bit 0, no status check
    /// applies. If no profile row matches, both comparisons are unknown and nothing passes.
    /// </summary>
    protected override string Where { get; } = @"
((v1.FROB = 1 AND v1.FStatus in(1, 2) AND u1.FQty>u1.FCommitQty AND ISNULL(tic.FFinClosed,0)=0 and (((select FValue & 1 from t_SystemProfile where FCategory = 'SH' and FKey = 'ClosedMOSetting') = 1 and (tic.FInterID is null or (tic.FInterID is not null and tic.FStatus <> 3))) or (select FValue & 1 from t_SystemProfile where FCategory = 'SH' and FKey = 'ClosedMOSetting') = 0)) AND v1.FTranType=24)
";

    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "24",
        SourceTitle = string.Empty,
        DestKey = "24",
        DestTitle = string.Empty,
        Rob = -1,
    };

    public PdaWise24_24RedModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

/*
 * Returns the same columns as the 71_1 model, from supplier t3, material t14 and unit t17, but
 * links key 71 to destination key 72 with Rob 1. Form and Where are inherited from the base class.
 */
using System;
using Furion;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise71_72Model : PdaWiseSourceBillModel
{
    public override string LookupKey { get; } = "71_72";

    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId","v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        ,"t3.FItemID AS SupplierId", "t3.FNumber AS SupplierNumber", "t3.FName AS SupplierName" // 供应商

    };

    /// <summary>
    /// Detail rows are keyed by SourceBillId plus SourceBillEntryId. Qty is FAuxQty less
    /// FAuxCommitQty; for example, 15 minus 10 gives 5.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey","v1.FCheckerID AS FCheckerID","v1.FInterID AS SourceBillId","u1.FEntryID AS SourceBillEntryId","v1.FDate AS Fdate"
        , "v1.FBillNo AS SourceBillNo" // 单据头
        , "t14.FItemId AS MaterialId","t14.FNumber AS MaterialNumber","t14.FName AS MaterialName","t14.FModel AS MaterialSpec"
        , "t17.FItemId AS UnitId", "t17.FNumber AS UnitNumber", "t17.FName AS UnitName", "u1.FMTONo AS FMTONo", "u1.FAuxQty - FAuxCommitQty AS Qty", // 计量单位
    };

    /// <summary>
    /// DestKey 72 is also the source key of the 72_1 and 72_5 models in this folder.
    /// </summary>
    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "71",
        SourceTitle = string.Empty,
        DestKey = "72",
        DestTitle = string.Empty,
        Rob = 1,
    };

    public PdaWise71_72Model(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

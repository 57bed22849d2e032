/*
 * Maps key 71 source bills to destination key 1 with Rob 1. The head gives supplier columns from
 * t3, and the detail gives entry, material t14, unit t17 and open quantity. With no Form or Where
 * override here, the base class supplies both and must define these aliases.
 */
using System;
using Furion;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise71_1Model : PdaWiseSourceBillModel
{
    public override string LookupKey { get; } = "71_1";

    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t3.FItemID AS SupplierId", "t3.FNumber AS SupplierNumber", "t3.FName AS SupplierName" // 供应商

    };

    /// <summary>
    /// Qty is FAuxQty minus FAuxCommitQty, so 6 entered and 6 committed shows 0.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "u1.FEntryID AS SourceBillEntryId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t14.FItemId AS MaterialId", "t14.FNumber AS MaterialNumber", "t14.FName AS MaterialName", "t14.FModel AS MaterialSpec" // 物料
        , "t17.FItemId AS UnitId", "t17.FNumber AS UnitNumber", "t17.FName AS UnitName", "u1.FMTONo AS FMTONo", "u1.FAuxQty - FAuxCommitQty AS Qty", // 计量单位
    };

    /// <summary>
    /// Shares SourceKey 71 with the 71_72 model; only DestKey tells the two apart.
    /// </summary>
    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "71",
        SourceTitle = string.Empty,
        DestKey = "1",
        DestTitle = string.Empty,
        Rob = 1,
    };

    public PdaWise71_1Model(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

/*
 * Declares the key 28 source-bill columns, linked from 28 to 28 with Rob -1. The head carries
 * supplier fields, and the detail adds entry, material, unit and open quantity. Form and Where are
 * not overridden here, so the base class's versions apply and must define the aliases v1, u1, t4,
 * t13 and t16.
 */
using System;
using Furion;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise28_28RedModel : PdaWiseSourceBillModel
{
    public override string LookupKey { get; } = "28_28";

    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t4.FItemID AS SupplierId", "t4.FNumber AS SupplierNumber", "t4.FName AS SupplierName" // 供应商

    };

    /// <summary>
    /// Qty subtracts u1.FAuxCommitQty from u1.FAuxQty; for example, 9 and 2 give 7.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "u1.FEntryID AS SourceBillEntryId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t13.FItemId AS MaterialId", "t13.FNumber AS MaterialNumber", "t13.FName AS MaterialName", "t13.FModel AS MaterialSpec" // 物料
        , "t16.FItemId AS UnitId", "t16.FNumber AS UnitNumber", "t16.FName AS UnitName", "u1.FMTONo AS FMTONo", "u1.FAuxQty - u1.FAuxCommitQty AS Qty", // 计量单位
    };

    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "28",
        SourceTitle = string.Empty,
        DestKey = "28",
        DestTitle = string.Empty,
        Rob = -1,
    };

    public PdaWise28_28RedModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

/*
 * Maps key 72 source bills to destination key 5 with Rob 1. It returns supplier head fields and
 * detail rows with stock t8, location t510, material t15, batch, unit t18 and
 * passed-but-uncommitted quantity. Form and Where are not overridden, so the base class's versions
 * apply and must define these aliases.
 */
using System;
using Furion;
using Lanvirex.Application.Pda.Contract;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

/// <summary>
/// 标准U8 和 WISE 之前模型一样
/// </summary>
public class PdaWise72_5Model : PdaWiseSourceBillModel
{
    public override string LookupKey { get; } = "72_5";

    public override List<string> HeadSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t4.FItemID AS SupplierId", "t4.FNumber AS SupplierNumber", "t4.FName AS SupplierName" // 供应商

    };

    /// <summary>
    /// Qty is FAuxQtyPass less FAuxConCommitQty; 4 passed and 4 committed gives 0.
    /// </summary>
    public override List<string> DetailSelect { get; } = new()
    {
        "v1.FTranType AS SourceBillKey", "v1.FCheckerID AS FCheckerID", "v1.FInterID AS SourceBillId", "u1.FEntryID AS SourceBillEntryId", "v1.FDate AS Fdate", "v1.FBillNo AS SourceBillNo" // 单据头
        , "t8.FItemId AS StockId","t8.FNumber AS StockNumber","t8.FName AS StockName","t510.FSPID AS StockLocId","t510.FNumber AS StockLocNumber","t510.FName AS StockLocName"
        , "t15.FItemId AS MaterialId","t15.FNumber AS MaterialNumber","t15.FName AS MaterialName","t15.FModel AS MaterialSpec","u1.FBatchNo AS BatchNo"
        , "t18.FItemId AS UnitId", "t18.FNumber AS UnitNumber", "t18.FName AS UnitName", "u1.FMTONo AS FMTONo","u1.FAuxQtyPass - FAuxConCommitQty AS Qty"
    };

    /// <summary>
    /// Only DestKey 5 differs from the 72_1 model.
    /// </summary>
    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "72",
        SourceTitle = string.Empty,
        DestKey = "5",
        DestTitle = string.Empty,
        Rob = 1,
    };

    public PdaWise72_5Model(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

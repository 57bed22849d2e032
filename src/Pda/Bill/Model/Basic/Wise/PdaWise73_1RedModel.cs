/*
 * Supplies the query pieces for lookup key "73_1Red". Head columns carry the checker and supplier,
 * and detail columns carry stock, location, material, batch, unit and a plain remaining quantity.
 * A PdaBillLink goes from source key "73" to destination key "1" with Rob set to -1.
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise73_1RedModel : PdaWiseSourceBillModel
    {
        public PdaWise73_1RedModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string LookupKey { get => "73_1Red"; }

        public override List<string> HeadSelect { get; } = new List<string>
        {
           "v1.FTranType AS SourceBillKey",
            "v1.FCheckerID AS FCheckerID",
            "v1.FInterID AS SourceBillId",
            "v1.FDate AS Fdate",
            "v1.FBillNo AS SourceBillNo",
            "t4.FItemID AS SupplierId",
            "t4.FNumber AS SupplierNumber",
            "t4.FName AS SupplierName"
        };
        /// <summary>
        /// Qty is FAuxQty minus FAuxBCommitQty with no floor, so an over-committed entry yields a
        /// negative value (8 − 10 = −2). FAuxBCommitQty has no table prefix, so it must resolve to
        /// exactly one joined table.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FCheckerID AS FCheckerID",
            "v1.FInterID AS SourceBillId",
            "u1.FEntryID AS SourceBillEntryId",
            "v1.FDate AS Fdate",
            "v1.FBillNo AS SourceBillNo",
            "t8.FItemId AS StockId",
            "t8.FNumber AS StockNumber",
            "t8.FName AS StockName",
            "t510.FSPID AS StockLocId",
            "t510.FNumber AS StockLocNumber",
            "t510.FName AS StockLocName",
            "t15.FItemId AS MaterialId",
            "t15.FNumber AS MaterialNumber",
            "t15.FName AS MaterialName",
            "t15.FModel AS MaterialSpec",
            "u1.FBatchNo AS BatchNo",
            "t18.FItemId AS UnitId",
            "t18.FNumber AS UnitNumber",
            "t18.FName AS UnitName",
            "u1.FMTONo AS FMTONo",
"u1.FAuxQty - FAuxBCommitQty AS Qty"
        };

        /// <summary>
        /// Rob is -1 here, where the forward links in these models use 1.
        /// </summary>
        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "73",
            SourceTitle = "",
            DestKey = "1",
            DestTitle = "",
            Rob = -1
        };
    }
}

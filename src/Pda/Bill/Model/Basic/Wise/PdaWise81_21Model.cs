/*
 * Supplies the query pieces for lookup key "81_21". Head columns carry the customer, and detail
 * columns carry material (including its short number), batch and unit. A PdaBillLink goes from
 * source key "81" to destination key "21", and its titles are localized.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise81_21Model : PdaWiseSourceBillModel
    {
        public PdaWise81_21Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string LookupKey { get => "81_21"; }

        public override List<string> HeadSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate AS Fdate",
            "t4.FItemID AS CustomerId",
            "t4.FNumber AS CustomerNumber",
            "t4.FName AS CustomerName"
        };

        /// <summary>
        /// Qty is FAuxQty minus FAuxStockQty with no floor (12 − 5 = 7). Material and unit come
        /// from aliases t16 and t19, and the unit name is aliased UnitIDName rather than UnitName.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "u1.FEntryID AS SourceBillEntryId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate AS Fdate",
            "u1.FAuxQty - FAuxStockQty AS Qty",
            "t16.FItemID AS MaterialId",
            "t16.FShortNumber AS MaterialShortNumber",
            "t16.FNumber AS MaterialNumber",
            "t16.FName AS MaterialName",
            "t16.FModel AS MaterialSpec",
            "u1.FBatchNo AS BatchNo",
            "t19.FItemID AS UnitId",
            "t19.FNumber AS UnitNumber",
            "t19.FName AS UnitIDName",
            "u1.FMTONo AS FMTONo"
        };

        /// <summary>
        /// The titles are looked up through Furion's L.Text localizer when the instance is built
        /// rather than left empty, and Rob is 1.
        /// </summary>
        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "81",
            SourceTitle = L.Text["销售订单"],
            DestKey = "21",
            DestTitle = L.Text["销售出库"],
            Rob = 1
        };
    }
}

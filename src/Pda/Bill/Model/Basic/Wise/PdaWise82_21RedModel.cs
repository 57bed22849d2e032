/*
 * Supplies the query pieces for lookup key "82_21". Head columns carry the customer, and detail
 * columns carry material, batch, unit and remaining quantity. A PdaBillLink goes from source key
 * "82" to destination key "21" with Rob -1 and localized titles.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise82_21RedModel : PdaWiseSourceBillModel
    {
        public PdaWise82_21RedModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        public override string LookupKey { get => "82_21"; }
        /// <summary>
        /// These head columns match those of the 81_21 and 83_21 models: bill key, id, number, date
        /// and the customer from t4.
        /// </summary>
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
        /// Qty is FAuxQty minus FAuxCommitQty with no floor (6 − 2 = 4). Material and unit come
        /// from aliases t17 and t20, which must be joined in the query these columns are placed
        /// into.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "u1.FEntryID AS SourceBillEntryId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate AS Fdate",
            "u1.FAuxQty - FAuxCommitQty AS Qty",
            "t17.FItemID AS MaterialId",
            "t17.FShortNumber AS MaterialShortNumber",
            "t17.FNumber AS MaterialNumber",
            "t17.FName AS MaterialName",
            "t17.FModel AS MaterialSpec",
            "u1.FBatchNo AS BatchNo",
            "t20.FItemID AS UnitId",
            "t20.FNumber AS UnitNumber",
            "t20.FName AS UnitIDName",
            "u1.FMTONo AS FMTONo"
        };

        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "82",
            SourceTitle = L.Text["退货通知单"],
            DestKey = "21",
            DestTitle = L.Text["销售出库"],
            Rob = -1
        };
    }
}

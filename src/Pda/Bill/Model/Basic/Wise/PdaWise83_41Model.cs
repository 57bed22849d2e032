/*
 * Supplies the query pieces for lookup key "83_41". The head list is minimal, with no partner
 * columns, and the detail columns carry material, batch and unit. A PdaBillLink goes from source
 * key "83" to destination key "41" with empty titles.
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise83_41Model : PdaWiseSourceBillModel
    {
        public PdaWise83_41Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string LookupKey { get => "83_41"; }

        /// <summary>
        /// v1.FDate has no alias, so the date column comes back under the name FDate rather than
        /// the Fdate alias several other models use.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>
        {
           "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate"
        };

        /// <summary>
        /// Batch is aliased FBatchNo, not BatchNo, and Qty is FAuxQty minus u1.FAuxCommitQty with
        /// no floor.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate",
            "u1.FEntryID AS SourceBillEntryId",
            "u1.FAuxQty - u1.FAuxCommitQty AS Qty",
            "t17.FItemID AS MaterialId",
            "t17.FNumber AS MaterialNumber",
            "t17.FName AS MaterialName",
            "t17.FModel AS MaterialSpec",
            "u1.FBatchNo AS FBatchNo",
            "t20.FItemID AS UnitId",
            "t20.FNumber AS UnitNumber",
            "t20.FName AS UnitName"
        };

        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "83",
            SourceTitle = "",
            DestKey = "41",
            DestTitle = "",
            Rob = 1
        };
    }
}

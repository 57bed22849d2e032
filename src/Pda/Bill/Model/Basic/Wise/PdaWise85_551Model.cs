/*
 * Supplies the query pieces for lookup key "85_551". Head columns are dated by v1.FCheckDate, and
 * detail columns come from v1 with entry id 0 and the workshop from t8. The link goes from source
 * key "85" to "551", and GetLookupOutput lists each head row by bill number alone.
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise85_551Model : PdaWiseSourceBillModel
    {
        public PdaWise85_551Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Title is just SourceBillNo and SubTitle is the check date aliased FDate; an empty table
        /// yields an empty list.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            var pdaLookupOutputs = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var pdaLookupOutput = new PdaLookupOutput();
                pdaLookupOutput.Key = $"{row["SourceBillId"]}";
                pdaLookupOutput.Title = $"{row["SourceBillNo"]}";
                pdaLookupOutput.SubTitle = $"{row["FDate"]}";

                pdaLookupOutputs.Add(pdaLookupOutput);
            }

            return pdaLookupOutputs;
        }

        public override string LookupKey { get => "85_551"; }

        /// <summary>
        /// v1.FBillNo is selected twice, as FPPBomBillNo and as SourceBillNo, so both names hold
        /// the same number.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>
        {
           "v1.FTranType AS SourceBillKey",
            "v1.FBillNo AS FPPBomBillNo",
            "v1.FBillNo AS SourceBillNo",
            "v1.FInterID AS SourceBillId",
            "v1.FCheckDate AS FDate"
        };

        /// <summary>
        /// Qty is FAuxQty less FAuxQtyFinish (100 − 60 = 40). The date comes back unaliased as
        /// FCheckDate, unlike the head's FDate.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FCheckDate",
            "0 AS SourceBillEntryId",
            "v1.FAuxQty - v1.FAuxQtyFinish AS Qty",
            "t9.FItemID AS MaterialId",
            "t9.FNumber AS MaterialNumber",
            "t9.FName AS MaterialName",
            "t9.FModel AS MaterialSpec",
            "v1.FGMPBatchNo AS FBatchNo",
            "t12.FItemID AS UnitId",
            "t12.FNumber AS UnitNumber",
            "t12.FName AS UnitName",
            "v1.FWorkShop AS FWorkShopId",
            "t8.FNumber AS FWorkShopNumber",
            "t8.FName AS FWorkShopName"
        };
        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "85",
            SourceTitle = "",
            DestKey = "551",
            DestTitle = "",
            Rob = 1
        };
    }
}

/*
 * Supplies the query pieces for lookup key "85_2". It extends the inherited Where with extra
 * conditions, takes material, batch and quantity straight from the v1 bill rather than an entry
 * table, and links source key "85" to destination key "2".
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise85_2Model : PdaWiseSourceBillModel
    {
        public PdaWise85_2Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        public override string LookupKey { get => "85_2"; }

        /// <summary>
        /// This text is joined with AND, so base.Where must end in a complete condition. A bill
        /// passes when its status is 1 or 2, its tran type is 85 and at least one of three holds:
        /// FInHighLimitQty exceeds FCommitQty, the SH/ReportInStockExceedsUpperLimit profile is 1,
        /// or PPBOMEntry for t45.FInterID has a non-371 line with FQtyMust above FQty. A missing
        /// profile row yields NULL, which makes that branch false.
        /// </summary>
        protected override string Where => base.Where + @"
AND v1.FStatus IN ( 1, 2 )
AND ( v1.FInHighLimitQty > v1.FCommitQty
    OR ( SELECT FValue
         FROM   t_SystemProfile
         WHERE  FCategory = 'SH'
                AND FKey = 'ReportInStockExceedsUpperLimit'
       ) = 1
    OR ( SELECT COUNT(*)
         FROM   PPBOMEntry t
         WHERE  t.FInterID = t45.FInterID
                AND t.FMaterielType <> 371
                AND t.FQtyMust - t.FQty > 0
       ) > 0
  )
AND ISNULL(v1.FStatus, 0) <> 3
AND v1.FTranType = 85
";

        public override List<string> HeadSelect { get; } = new List<string>
        {
            "v1.FInterID AS SourceBillId",
            "v1.FTranType AS SourceBillKey",
            "v1.FStatus AS FStatus",
            "v1.FBillNo AS SourceBillNo",
            "v1.FCheckDate AS FDate"
        };

        /// <summary>
        /// SourceBillEntryId is the constant 0 because every detail value comes from v1. Qty is
        /// FAuxQty minus FCommitQty (100 − 40 = 60).
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FInterID AS SourceBillId",
            "v1.FTranType AS SourceBillKey",
            "0 AS SourceBillEntryId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FCheckDate AS Fdate",
            "t9.FItemID AS MaterialId",
            "t9.FNumber AS MaterialNumber",
            "t9.FName AS MaterialName",
            "t9.FModel AS MaterialSpec",
            "v1.FGMPBatchNo AS FBatchNo",
            "v1.FAuxQty - v1.FCommitQty AS Qty",
            "t12.FItemId AS UnitId",
            "t12.FNumber AS UnitNumber",
            "t12.FName AS UnitName"
        };

        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "85",
            SourceTitle = "",
            DestKey = "2",
            DestTitle = "",
            Rob = 1
        };
    }
}

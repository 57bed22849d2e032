/*
 * Supplies the query pieces for source-bill lookup key "72_73". These are column lists for bill
 * heads and for detail entries, written as SQL expressions aliased to shared names such as
 * SourceBillId, SourceBillEntryId and Qty, plus a PdaBillLink that pairs source key "72" with
 * destination key "73". Everything not overridden here is inherited from PdaWiseSourceBillModel.
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise72_73Model : PdaWiseSourceBillModel
    {
        public PdaWise72_73Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string LookupKey { get => "72_73"; }

        /// <summary>
        /// The head columns carry the checker id and the supplier from t4 alongside the bill id,
        /// number and date. The aliases v1 and t4 must exist in the query these strings are placed
        /// into.
        /// </summary>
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
        /// Qty depends on the IC/MaterialReturnDirect profile value. When it is 0, Qty is ConCommit
        /// + ScrapInCommit − Back, floored at 0 (10 + 2 − 3 = 9). Otherwise, when FCheckMethod is
        /// 352 or FDischarged is 1058, Qty is AuxQty − Back − ConCommit − ScrapInCommit, floored at
        /// 0 (20 − 3 − 10 − 2 = 5). In the remaining case Qty is AuxNotPass − Back, floored at 0 (4
        /// − 6 gives 0). A missing profile row makes the comparison NULL, which takes the non-zero
        /// branch.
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
            @"
(
            CASE
                  WHEN (
                        SELECT
                              FValue
                        FROM
                              t_SystemProfile
                        Where
                              FCategory = 'IC'
                              and FKey = 'MaterialReturnDirect'
                  ) = 0 THEN (
                        CASE
                              WHEN u1.FAuxConCommitQty + u1.FAuxScrapInCommitQty - u1.FAuxBackQty > 0 THEN u1.FAuxConCommitQty + u1.FAuxScrapInCommitQty - u1.FAuxBackQty
                              ELSE 0
                        END
                  )
                  ELSE (
                        CASE
                              WHEN u1.FCheckMethod = 352
                              OR (
                                    u1.FCheckMethod <> 352
                                    AND FDischarged = 1058
                              ) THEN (
                                    CASE
                                          WHEN u1.FAuxQty - u1.FAuxBackQty - u1.FAuxConCommitQty - u1.FAuxScrapInCommitQty > 0 THEN u1.FAuxQty - u1.FAuxBackQty - u1.FAuxConCommitQty - u1.FAuxScrapInCommitQty
                                          ELSE 0
                                    END
                              )
                              ELSE (
                                    CASE
                                          WHEN u1.FAuxNotPassQty - u1.FAuxBackQty > 0 THEN u1.FAuxNotPassQty - u1.FAuxBackQty
                                          ELSE 0
                                    END
                              )
                        END
                  )
            END
      ) as Qty"
        };

        /// <summary>
        /// Both titles are empty strings, unlike the links in other models that localize their
        /// titles.
        /// </summary>
        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "72",
            SourceTitle = "",
            DestKey = "73",
            DestTitle = "",
            Rob = 1
        };
    }
}

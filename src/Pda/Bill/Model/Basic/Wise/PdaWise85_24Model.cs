/*
 * Supplies the query pieces for lookup key "85_24" and changes how bills are found and shown. Its
 * own Where replaces the inherited filter instead of extending it. Both head queries match the
 * typed number against the v1 and i1 bill numbers. GetLookupOutput turns head rows into entries
 * titled by the i1 number with the v1 number in brackets, reading the head aliases FIcmoBillNo,
 * SourceBillNo, SourceBillId and FDate.
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise85_24Model : PdaWiseSourceBillModel
    {
        public PdaWise85_24Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Builds one entry per row in table order, so an empty table yields an empty list. For
        /// example, FIcmoBillNo "M1" with SourceBillNo "P7" gives the title "M1 - [P7]". A DBNull
        /// value formats as an empty string, while a missing column makes the DataRow indexer
        /// throw.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            var pdaLookupOutputs = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var pdaLookupOutput = new PdaLookupOutput();
                pdaLookupOutput.Key = $"{row["SourceBillId"]}";
                pdaLookupOutput.Title = $"{row["FIcmoBillNo"]} - [{row["SourceBillNo"]}]";
                pdaLookupOutput.SubTitle = $"{row["FDate"]}";

                pdaLookupOutputs.Add(pdaLookupOutput);
            }

            return pdaLookupOutputs;
        }

        public override string LookupKey { get => "85_24"; }

        /// <summary>
        /// Every listed condition must hold. v1 status is 1 or 2 and type is not 1067; i1.FSuspend
        /// and i1.FFinClosed are 0; the material class is not 6 or 8; and the stock is 0 or of a
        /// listed stock type. The back-flush id must come from t_SubMessage rows with FID 'N' and
        /// type 244, the material type must be 371, the i1 status 1 or 2, and FQtyMust positive.
        /// The CASE drops rows where v1.FType is 11059, the SH/EscrowBinOnlySTJG profile is 1 and
        /// t8.FTypeID is 503.
        /// </summary>
        protected override string Where => @"
( ( ( v1.FStatus IN ( 1, 2 )
      AND v1.FType <> 1067
      AND i1.FSuspend = 0
      AND t14.FErpClsID NOT IN ( 6, 8 )
      AND t14.FErpClsID NOT IN ( 6, 8 )
      AND ( u1.FStockID = 0
            OR ( SELECT FTypeID
                 FROM   t_Stock
                 WHERE  FItemID = u1.FStockID
               ) IN ( 500, 502, 504, 20291, 20293 )
          )
      AND i1.FFinClosed = 0
      AND 0 = CASE WHEN v1.FType = 11059
                   THEN CASE WHEN ( EXISTS ( SELECT
                                                  1
                                             FROM t_SystemProfile
                                             WHERE
                                                  FCategory = 'SH'
                                                  AND FKey = 'EscrowBinOnlySTJG'
                                                  AND FValue = 1 )
                                    AND t8.FTypeID = 503
                                  ) THEN 1
                             ELSE 0
                        END
                   ELSE 0
              END
    )

    AND u1.FBackFlush IN ( SELECT   FInterID
                           FROM     t_SubMessage
                           WHERE    FID = 'N'
                                    AND FTypeID = 244 )
  )
  AND u1.FMaterielType = 371
  AND i1.FStatus IN ( 1, 2 )
  AND u1.FQtyMust > 0
  AND ISNULL(i1.FStatus, 0) <> 3
)
";
        /// <summary>
        /// Doubles single quotes so the text stays inside its literal (A'1 becomes A''1), then
        /// matches it anywhere in either bill number. A null billNo leaves LIKE '%%', which matches
        /// every non-null number. The appended AND needs GetHeadSqlString to end inside a WHERE
        /// clause.
        /// </summary>
        public override DataTable QuerySourceHead(long tranId, string billNo)
        {
            var safeBillNo = billNo?.Replace("'", "''");
            var sql = $"{GetHeadSqlString(tranId)} AND (v1.FBillNo LIKE '%{safeBillNo}%' OR i1.FBillNo LIKE '%{safeBillNo}%')";

            return ErpInterface.QueryData(sql);
        }

        /// <summary>
        /// A row qualifies when either bill number equals the text exactly, and a null billNo
        /// compares both against ''.
        /// </summary>
        public override DataTable GetSourceHeadForBillNo(long tranId, string billNo)
        {
            var safeBillNo = billNo?.Replace("'", "''");
            var sql = $"{GetHeadSqlString(tranId)} AND (v1.FBillNo = '{safeBillNo}' OR i1.FBillNo = '{safeBillNo}')";

            return ErpInterface.QueryData(sql);
        }

        public override List<string> HeadSelect { get; } = new List<string>
        {
           "v1.FTranType AS SourceBillKey",
            "v1.FBillNo AS SourceBillNo",
            "i1.FBillNo AS FIcmoBillNo",
            "v1.FInterID AS SourceBillId",
            "v1.FDate AS FDate",
            "t42.FItemID AS DepartmentId",
            "t42.FNumber AS DepartmentNumber",
            "t42.FName AS DepartmentName",
        };

        /// <summary>
        /// Qty is the must-issue quantity less the recorded quantity (50 − 20 = 30), and
        /// u1.FICMOInterId comes back under its own name.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate",
            "u1.FEntryID AS SourceBillEntryId",
            "u1.FAuxQtyMust - u1.FAuxQty AS Qty",
            "t14.FItemID AS MaterialId",
            "t14.FNumber AS MaterialNumber",
            "t14.FName AS MaterialName",
            "t14.FModel AS MaterialSpec",
            "u1.FBatchNo AS FBatchNo",
            "t17.FItemID AS UnitId",
            "t17.FNumber AS UnitNumber",
            "t17.FName AS UnitName","u1.FICMOInterId"
        };

        public override PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "85",
            SourceTitle = "",
            DestKey = "24",
            DestTitle = "",
            Rob = 1
        };
    }
}

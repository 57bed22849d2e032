/*
 * Supplies the query pieces for lookup key "85_41" and keeps the inherited Where. Head queries
 * match the typed number against the v1 and i1 bill numbers. GetLookupOutput shows the i1 number,
 * aliased SourceBillNo, followed by the v1 number, aliased FPPBomBillNo, in brackets. That is the
 * same order as the 85_24 model, although the aliases are swapped.
 */
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaWise85_41Model : PdaWiseSourceBillModel
    {
        public PdaWise85_41Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Builds one entry per row; SourceBillNo "M1" with FPPBomBillNo "P7" gives "M1 - [P7]".
        /// Key is v1.FInterID, read through the SourceBillId alias.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            var pdaLookupOutputs = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var pdaLookupOutput = new PdaLookupOutput();
                pdaLookupOutput.Key = $"{row["SourceBillId"]}";
                pdaLookupOutput.Title = $"{row["SourceBillNo"]} - [{row["FPPBomBillNo"]}]";
                pdaLookupOutput.SubTitle = $"{row["FDate"]}";

                pdaLookupOutputs.Add(pdaLookupOutput);
            }

            return pdaLookupOutputs;
        }

        public override string LookupKey { get => "85_41"; }

        /// <summary>
        /// Quotes are doubled before the number goes into the LIKE patterns. Filtering uses the raw
        /// v1 and i1 columns rather than their aliases, and a null billNo yields '%%'.
        /// </summary>
        public override DataTable QuerySourceHead(long tranId, string billNo)
        {
            var safeBillNo = billNo?.Replace("'", "''");
            var sql = $"{GetHeadSqlString(tranId)} AND (v1.FBillNo LIKE '%{safeBillNo}%' OR i1.FBillNo LIKE '%{safeBillNo}%')";

            return ErpInterface.QueryData(sql);
        }

        /// <summary>
        /// This is the exact-match counterpart, and a null billNo compares both numbers against ''.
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
            "v1.FBillNo AS FPPBomBillNo",
            "i1.FBillNo AS SourceBillNo",
            "v1.FInterID AS SourceBillId",
            "v1.FDate AS FDate",
            "t42.FItemID AS DepartmentId",
            "t42.FNumber AS DepartmentNumber",
            "t42.FName AS DepartmentName"
        };

        /// <summary>
        /// Qty is the full FAuxQtyMust and is not reduced by any quantity already issued.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "v1.FTranType AS SourceBillKey",
            "v1.FInterID AS SourceBillId",
            "v1.FBillNo AS SourceBillNo",
            "v1.FDate",
            "u1.FEntryID AS SourceBillEntryId",
            "u1.FAuxQtyMust AS Qty",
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
            DestKey = "41",
            DestTitle = "",
            Rob = 1
        };
    }
}

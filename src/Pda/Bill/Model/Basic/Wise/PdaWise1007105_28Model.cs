/*
 * Builds SQL that finds subcontract bills (ICSubContract rows with class type 1007105) through
 * their linked PPBOM material lines, and turns the header rows into PDA lookup entries.
 * HeadSelect, DetailSelect, Form and Where supply the column list, join chain and filter that the
 * inherited GetHeadSqlString and GetDetailSqlString put together. Each query method then appends
 * its own condition after AND and runs the text through ErpInterface.QueryData. Searches match
 * either the subcontract bill number or the PPBOM bill number, and GetLookupOutput shows both in
 * each title. User text is embedded with each single quote doubled so it stays inside its SQL
 * literal.
 */
using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

public class PdaWise1007105_28Model : PdaWiseSourceBillModel
{
    public override List<string> HeadSelect { get; } = new List<string>
    {
        "i1.FInterID AS SourceBillId",
        "i1.FClassTypeID AS SourceBillKey",
        "i1.FStatus AS FStatus",
        "i1.FBillNo AS SourceBillNo",
        "i1.FDate AS FDate",
        "t18.FItemId AS SupplierId",
        "t18.FNumber AS SupplierNumber",
        "t18.FName AS SupplierName",
        "t51.FInterId AS FIcmoInterId",
        "v1.FBillNo AS FPPBOMBillNo"
    };

    /// <summary>
    /// Detail rows come one per PPBOM entry, so a subcontract with several material lines gives
    /// several rows sharing SourceBillId. Qty is FAuxQtyMust minus FAuxStockQty: for example, 100
    /// and 30 give 70.
    /// </summary>
    public override List<string> DetailSelect { get; } = new List<string>
    {
        "t4.FItemId AS FFatherProductID",
        "v1.FInterID AS FIcmoInterId",
        "u1.FEntryId AS FPPBOMEntryId",
        "v1.FBillNo AS FPPBOMBillNo",
        "i1.FInterID AS SourceBillId",
        "i1.FClassTypeID AS SourceBillKey",
        "i2.FDetailId AS SourceBillEntryId",
        "i1.FBillNo AS SourceBillNo",
        "i1.FDate AS Fdate",
        "t14.FItemID AS MaterialId",
        "t14.FNumber AS MaterialNumber",
        "t14.FName AS MaterialName",
        "t14.FModel AS MaterialSpec",
        "u1.FAuxQtyMust - u1.FAuxStockQty AS Qty",
        "t17.FItemId AS UnitId",
        "t17.FNumber AS UnitNumber",
        "t17.FName AS UnitName"
    };

    /// <summary>
    /// The chain starts from PPBOM rows of FType 1067 and reaches the subcontract header and the
    /// entry that v1.FOrderEntryID names. Every INNER JOIN, including the plan-mode lookup t123,
    /// drops a line whose key is zero or has no match, while the LEFT joins only add optional
    /// columns.
    /// </summary>
    protected override string Form { get; } = @"
PPBOM v1 INNER JOIN PPBOMEntry u1 ON   v1.FInterID = u1.FInterID  AND u1.FInterID<>0  AND v1.FType=1067
 INNER JOIN ICSubContract i1 ON   v1.FICMOInterID = i1.FInterID  AND i1.FInterID<>0 
 INNER JOIN ICSubContractEntry i2 ON   i1.FInterID = i2.FInterID  AND i2.FInterID<>0  AND i2.FEntryID = v1.FOrderEntryID
 INNER JOIN t_ICItem t4 ON   v1.FItemID = t4.FItemID  AND t4.FItemID<>0 
 INNER JOIN t_MeasureUnit t7 ON   v1.FUnitID = t7.FItemID  AND t7.FItemID<>0 
 LEFT OUTER JOIN t_User t2 ON   v1.FBillerID = t2.FUserID  AND t2.FUserID<>0 
 LEFT OUTER JOIN t_User t12 ON   v1.FCheckerID = t12.FUserID  AND t12.FUserID<>0 
 INNER JOIN t_ICItem t14 ON   u1.FItemID = t14.FItemID  AND t14.FItemID<>0 
 INNER JOIN t_MeasureUnit t17 ON   u1.FUnitID = t17.FItemID  AND t17.FItemID<>0 
 LEFT OUTER JOIN t_Stock t8 ON   u1.FStockID = t8.FItemID  AND t8.FItemID<>0 
 LEFT OUTER JOIN t_MeasureUnit t15 ON   t4.FunitID = t15.FMeasureUnitID  AND t15.FMeasureUnitID<>0 
 LEFT OUTER JOIN t_MeasureUnit t16 ON   t14.FunitID = t16.FMeasureUnitID  AND t16.FMeasureUnitID<>0 
 LEFT OUTER JOIN t_MeasureUnit t20 ON   t4.FProductUnitID = t20.FMeasureUnitID  AND t20.FMeasureUnitID<>0 
 LEFT OUTER JOIN t_Submessage t30 ON   u1.FMaterieltype = t30.FInterID  AND t30.FInterID<>0 
 LEFT OUTER JOIN t_stockPlace t33 ON   u1.FSPID = t33.FSPID  AND t33.FSPID<>0 
 LEFT OUTER JOIN t_Submessage t40 ON   t14.FUseState = t40.FInterID  AND t40.FInterID<>0 
 LEFT OUTER JOIN t_Supplier t18 ON   i1.FSupplyID = t18.FItemID  AND t18.FItemID<>0 
 LEFT OUTER JOIN t_Submessage t44 ON   u1.FBackFlush = t44.FInterID  AND t44.FInterID<>0 
 LEFT OUTER JOIN t_Submessage t50 ON   u1.FOperID = t50.FInterID  AND t50.FInterID<>0 
 LEFT OUTER JOIN icbom t51 ON   u1.FBomInterID = t51.FInterID  AND t51.FInterID<>0 
 INNER JOIN t_SubMessage t123 ON   u1.FPlanMode = t123.FInterID  AND t123.FInterID<>0 
 LEFT OUTER JOIN t_AuxItem t101 ON   v1.FAuxPropID = t101.FItemID  AND t101.FItemID<>0 
 LEFT OUTER JOIN t_AuxItem t102 ON   u1.FAuxPropID = t102.FItemID  AND t102.FItemID<>0 
";

    /// <summary>
    /// The supplier check works as follows. With no IC/EnableSupplierCooperation profile value
    /// above 0, the CASE yields 1 and the row passes. With one, a supplier whose
    /// FSupplierCoroutineFlag is 0 passes, and one with flag 1 passes only when the entry's
    /// FSupConfirm is 'Y'. Otherwise the subquery returns no row, the CASE is NULL, and NULL = 1
    /// filters the row out. Lines also need FQtyMust above 0 and FMrpClosed 0.
    /// </summary>
    protected override string Where { get; } = @"
(
        (
            i1.FInvStyle = 14190
            OR ISNULL(i1.FInvStyle, 0) = 0
        )
        AND (
            u1.FBackFlush in (
                select
                    FInterID
                from
                    t_subMessage
                where
                    FID = 'N'
                    and FTypeID = 244
            )
        )
        AND v1.FStatus in(1, 2)
        AND i1.FStatus >= 1
        AND i1.FCancellation = 0
        AND i1.FClassTypeID = 1007105
        AND i2.FMrpClosed = 0
        AND (
            CASE
                WHEN EXISTS(
                    SELECT
                        TOP 1 1
                    FROM
                        t_SystemProfile
                    WHERE
                        FCategory = 'IC'
                        AND FKey = 'EnableSupplierCooperation'
                        AND FValue > 0
                ) THEN (
                    SELECT
                        TOP 1 1
                    FROM
                        t_Supplier
                    WHERE
                        (
                            FSupplierCoroutineFlag = 0
                            OR (
                                FSupplierCoroutineFlag = 1
                                AND i2.FSupConfirm = 'Y'
                            )
                        )
                        AND FItemID = i1.FSupplyID
                )
                ELSE 1
            END
        ) = 1
        AND u1.FMaterielType = 371
        AND u1.FQtyMust > 0
    )
";

    /// <summary>
    /// SourceKey matches the FClassTypeID that Where demands, and the query methods compare
    /// SourceBillKey against it as text.
    /// </summary>
    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "1007105",
        SourceTitle = "",
        DestKey = "28",
        DestTitle = "",
        Rob = 1
    };

    public PdaWise1007105_28Model(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
    
    public override DataTable QuerySourceHead(long tranId, string billNo)
    {
        // A null billNo becomes an empty pattern, '%%', which matches every non-null bill number
        // on either side of the OR.
        var sql = $"{GetHeadSqlString(tranId)} AND (i1.FBillNo LIKE '%{billNo?.Replace("'", "''")}%' OR v1.FBillNo LIKE '%{billNo?.Replace("'", "''")}%')";
        // The outer SELECT can refer to aliases such as SourceBillKey, which a WHERE in the same
        // SELECT cannot. It also keeps ORDER BY outside the derived table, where SQL Server
        // requires it.
        sql = $"SELECT * FROM ({sql}) nt WHERE SourceBillKey='{BillLink.SourceKey}' ORDER BY {OrderBy}";
        return ErpInterface.QueryData(sql);
    }

    public override DataTable GetSourceHeadForId(long tranId, string id)
    {
        // Matches only the subcontract's internal id, quoted as a string, and returns rows
        // unsorted without the SourceBillKey wrapper.
        var sql = GetHeadSqlString(tranId) + " AND i1.FInterId = '" + id?.Replace("'", "''") + "'";
        return ErpInterface.QueryData(sql);
    }

    public override DataTable GetSourceHeadForBillNo(long tranId, string billNo)
    {
        // This is an exact match on either number, so a PPBOM bill number returns the subcontract
        // linked to it.
        var sql = $"{GetHeadSqlString(tranId)} AND (i1.FBillNo = '{billNo?.Replace("'", "''")}' OR v1.FBillNo = '{billNo?.Replace("'", "''")}')";
        sql = $"SELECT * FROM ({sql}) nt WHERE SourceBillKey='{BillLink.SourceKey}' ORDER BY {OrderBy}";
        return ErpInterface.QueryData(sql);
    }

    public override DataTable GetSourceDetailForIds(long tranId, List<string> ids)
    {
        // An empty list becomes IN ('0'), which keeps the SQL valid; because the join requires
        // i1.FInterID<>0, it returns no rows. A null list throws on ids.Count, and a null element
        // becomes ''.
        var sql = GetDetailSqlString(tranId) + " AND i1.FInterId IN (" + (ids.Count == 0 ? "'0'" : string.Join(",", ids.Select(u => "'" + u?.Replace("'", "''") + "'"))) + ")";
        return ErpInterface.QueryData(sql);
    }

    public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        var objs = new List<PdaLookupOutput>();
        // Produces one entry per row, in row order and without merging, so rows that repeat a
        // SourceBillId give repeated entries.
        foreach (DataRow item in table.Rows)
        {
            var obj = new PdaLookupOutput();
            obj.Key = $"{item["SourceBillId"]}";
            // The title shows both numbers: for example, SourceBillNo WW01 and FPPBOMBillNo PB07
            // give "WW01[PB07]".
            obj.Title = $"{item["SourceBillNo"]}[{item["FPPBOMBillNo"]}]";
            // A DBNull date gives an empty subtitle. Otherwise the value is parsed with the
            // current culture and cut to yyyy-MM-dd. FDate is read without a Columns check, so the
            // table must contain it.
            obj.SubTitle = string.IsNullOrEmpty(item["FDate"]?.ToString() ?? "") ? "" : Convert.ToDateTime(item["FDate"]?.ToString() ?? "").ToString("yyyy-MM-dd");
            var custName = "";
            // Columns.Contains guards each name so tables lacking SupplierName or CustomerName
            // still work; the supplier name wins when both are filled.
            if (table.Columns.Contains("SupplierName") && !string.IsNullOrEmpty(item["SupplierName"]?.ToString() ?? ""))
            {
                custName = item["SupplierName"]?.ToString() ?? "";
            }
            else if (table.Columns.Contains("CustomerName") && !string.IsNullOrEmpty(item["CustomerName"]?.ToString() ?? ""))
            {
                custName = item["CustomerName"]?.ToString() ?? "";
            }
            // The date and name are joined by one space, so with no date the subtitle starts with
            // that space.
            if (!string.IsNullOrEmpty(custName))
            {
                obj.SubTitle = obj.SubTitle + " " + custName;
            }

            objs.Add(obj);
        }
        return objs;
    }
    /// <summary>
    /// Joins the BillLink source and destination keys with an underscore.
    /// </summary>
    public override string LookupKey => "1007105_28";

} 

/*
 * Builds and runs the ERP queries that let a handheld user look up subcontract orders together
 * with their PPBOM entries, then turns the header rows into lookup items. The column lists, join
 * text and filter below are fragments that the inherited GetHeadSqlString and GetDetailSqlString
 * combine. Each query method appends its own condition to that text and sends it through
 * ErpInterface.QueryData, along with the @ErpUserName parameter the filter needs. Header searches
 * pick an order, GetSourceDetailForIds fetches its lines by order id, and GetLookupOutput formats
 * the header rows for display.
 */
using Furion.ConfigurableOptions;
using Magicodes.IE.Core;
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    /// <summary>
    /// 委外清单-委外退料通知单(委外领料转退料)
    /// </summary>
    public class PdaKis1007105_28Model : PdaWiseSourceBillModel
    {
        /// <summary>
        /// Other code reads these aliases by name. GetLookupOutput uses SourceBillId, SourceBillNo,
        /// FPPBOMBillNo, FDate and SupplierName, and the wrapped header queries filter on
        /// SourceBillKey, so renaming an alias breaks those reads. The supplier columns come from a
        /// left join and can be null.
        /// </summary>
        public override List<string> HeadSelect { get; } = new()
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
            "v1.FBillNo AS FPPBOMBillNo",
        };

        /// <summary>
        /// Each row is one PPBOM entry, tied to the matched order entry through SourceBillEntryId.
        /// Qty is FAuxQtyMust minus FAuxStockQty on that entry, so values of 10 and 4 give a Qty of
        /// 6.
        /// </summary>
        public override List<string> DetailSelect { get; } = new()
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
        /// The inner joins keep a PPBOM entry only when its header matches an order header and the
        /// order entry with the same entry id, and when its parent item, component item and both
        /// units exist. Left-joined tables such as the supplier and t51 only fill columns and may
        /// leave them null. The select lists and the filter refer to the aliases v1, u1, i1, i2,
        /// t14, t17, t18 and t51.
        /// </summary>
        protected override string Form => @"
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
 LEFT OUTER JOIN icbom t51 ON   u1.FBomInterID = t51.FInterID  AND t51.FInterID<>0 
 LEFT OUTER JOIN t_ICItem t1691 ON   v1.FItemID = t1691.FItemID  AND t1691.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1692 ON   v1.FItemID = t1692.FItemID  AND t1692.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1693 ON   v1.FItemID = t1693.FItemID  AND t1693.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1703 ON   v1.FItemID = t1703.FItemID  AND t1703.FItemID<>0 
 LEFT OUTER JOIN t_Item t1705 ON   v1.FHeadSelfY0244 = t1705.FItemID  AND t1705.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1708 ON   v1.FItemID = t1708.FItemID  AND t1708.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1709 ON   u1.FItemID = t1709.FItemID  AND t1709.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1710 ON   u1.FItemID = t1710.FItemID  AND t1710.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1711 ON   u1.FItemID = t1711.FItemID  AND t1711.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1713 ON   u1.FItemID = t1713.FItemID  AND t1713.FItemID<>0 
 LEFT OUTER JOIN t_ICItem t1714 ON   u1.FItemID = t1714.FItemID  AND t1714.FItemID<>0 
";

        protected override string Where => @"
(
          (
              i1.FInvStyle = 14190
              OR ISNULL(i1.FInvStyle, 0) = 0
          )
          AND (u1.FBackFlush IN
               (
                   SELECT FInterID FROM t_SubMessage WHERE FID = 'N' AND FTypeID = 244
               )
              )
          AND v1.FStatus IN ( 1, 2 )
          AND i1.FStatus >= 1
          AND i1.FCancellation = 0
          AND i1.FClassTypeID = 1007105
          AND i2.FMrpClosed = 0
          AND u1.FMaterielType = 371
          AND u1.FQtyMust > 0
          AND v1.FBillerID IN
              (
                  SELECT c1.FUserID
                  FROM t_Group c1
                  WHERE c1.FGroupID IN
                        (
                            SELECT c2.FGroupID
                            FROM t_Group c2
                            WHERE c2.FGroupID <> 0
                                  AND c2.FUserID IN (SELECT FUserID FROM t_User WHERE FName = @ErpUserName)
                        )
              )
      )
      AND v1.FBillerID IN
          (
              SELECT c1.FUserID
              FROM t_Group c1
              WHERE c1.FGroupID IN
                    (
                        SELECT c2.FGroupID
                        FROM t_Group c2
                        WHERE c2.FGroupID <> 0
                              AND c2.FUserID IN (SELECT FUserID FROM t_User WHERE FName = @ErpUserName)
                    )
          )
";

        /// <summary>
        /// The header queries compare SourceKey against SourceBillKey, so it has to match the class
        /// type that the filter requires.
        /// </summary>
        public override PdaBillLink BillLink { get; } = new PdaBillLink
        {
            SourceKey = "1007105",
            SourceTitle = "",
            DestKey = "28",
            DestTitle = "",
            Rob = 1,
        };



        public PdaKis1007105_28Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 当前用户的 K3 用户名(用户绑定的 ERP 用户, 未绑定取 ERP 设置的默认用户): 源单只取与其同组的制单人的单据
        /// </summary>
        private SugarParameter ErpUserName => new("@ErpUserName", ServiceProvider.GetService<K3WiseAccountService>().AccountInfo.DefUserName);

        public override DataTable QuerySourceHead(long tranId, string billNo)
        {
            // Doubling single quotes keeps the text inside the SQL literal, so A'B becomes A''B. A
            // null billNo interpolates as empty, which turns both LIKE patterns into '%%' and
            // matches every row with a non-null bill number.
            billNo = billNo?.Replace("'", "''");
            var whereSql = $"{GetHeadSqlString(tranId)} AND (i1.FBillNo LIKE '%{billNo}%' OR v1.FBillNo LIKE '%{billNo}%')";
            // Wrapping the built query as a derived table lets the aliased SourceBillKey column be
            // filtered and the inherited OrderBy be applied to the result.
            whereSql = $"SELECT * FROM ({whereSql}) nt WHERE SourceBillKey='{BillLink.SourceKey}' ORDER BY {OrderBy}";
            return ErpInterface.QueryData(whereSql, ErpUserName);
        }

        public override DataTable GetSourceHeadForId(long tranId, string id)
        {
            id = id?.Replace("'", "''");
            // The id is compared as a quoted string literal, and a null id becomes '' after
            // concatenation. Unlike the bill-number queries, this one adds no SourceBillKey
            // wrapper and no ordering.
            string sql = GetHeadSqlString(tranId) + " AND i1.FInterId = '" + id + "'";
            return ErpInterface.QueryData(sql, ErpUserName);
        }

        public override DataTable GetSourceHeadForBillNo(long tranId, string billNo)
        {
            billNo = billNo?.Replace("'", "''");
            // An exact match on either the order number or the PPBOM number, so scanning either
            // code finds the same order.
            var filter = $"{GetHeadSqlString(tranId)} AND (i1.FBillNo = '{billNo}' OR v1.FBillNo = '{billNo}')";
            filter = $"SELECT * FROM ({filter}) nt WHERE SourceBillKey='{BillLink.SourceKey}' ORDER BY {OrderBy}";
            return ErpInterface.QueryData(filter, ErpUserName);
        }

        public override DataTable GetSourceDetailForIds(long tranId, List<string> ids)
        {
            // An empty list yields IN ('0'), because IN () would be invalid SQL. Since the join
            // requires i1.FInterID to be non-zero, that returns no rows. Each id is quoted with
            // its single quotes doubled, and a null id becomes ''.
            string sql = GetDetailSqlString(tranId) + " AND i1.FInterId IN (" + (ids.Count == 0 ? "'0'" : string.Join(",", ids.Select(u => "'" + u?.Replace("'", "''") + "'"))) + ")";
            return ErpInterface.QueryData(sql, ErpUserName);
        }

        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> outputs = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var temp = new PdaLookupOutput();
                // Each header row becomes one item keyed by the order id. The DataRow indexer
                // throws if the table lacks any column read here, so the table should come from
                // the header queries.
                temp.Key = $"{row["SourceBillId"]}";
                // The title shows the order number followed by the PPBOM number in brackets, for
                // example W01[P07].
                temp.Title = $"{row["SourceBillNo"]}[{row["FPPBOMBillNo"]}]";
                // A null or DBNull date gives an empty subtitle, since DBNull prints as an empty
                // string. Any other value is reformatted as yyyy-MM-dd.
                temp.SubTitle = string.IsNullOrEmpty(row["FDate"]?.ToString()) ? "" : Convert.ToDateTime(row["FDate"]?.ToString()).ToString("yyyy-MM-dd");
                string name = "";
                // The supplier name wins when present. A CustomerName column is consulted only
                // when the supplier column is missing or empty. Whichever name is found is
                // appended to the subtitle after a space.
                if (table.Columns.Contains("SupplierName") && !string.IsNullOrEmpty(row["SupplierName"]?.ToString()))
                {
                    name = row["SupplierName"]?.ToString();
                }
                else if (table.Columns.Contains("CustomerName"))
                {
                    if (!string.IsNullOrEmpty(row["CustomerName"]?.ToString()))
                    {
                        name = row["CustomerName"]?.ToString();
                    }
                }
                if (!string.IsNullOrEmpty(name))
                {
                    temp.SubTitle += " " + name;
                }
                outputs.Add(temp);
            }
            return outputs;
        }

        /// <summary>
        /// Uses the same source and destination keys as BillLink.
        /// </summary>
        public override string LookupKey => "Kis_1007105_28";
    }

}

/*
 * Looks up stock and stock-place pairs, where each row joins a stock to a place in its place
 * group. GetLookupOutput builds the composite key 'StockId_StockLocId', and GetBasicData splits
 * that key back into the two ids. QueryCustomData takes the same shape but with numbers instead of
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaStockModel : PdaWiseBasicLookupModel
    {
        public override List<PdaLookupOutput> GetLookupOutput(long tranId,DataTable table)
        {
            var result = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var r = new PdaLookupOutput();
                // Key joins the two ids with an underscore: stock 3 and place 15 give "3_15".
                // Title and SubTitle pair the numbers and the names the same way.
                r.Key = $"{row["StockId"]}_{row["StockLocId"]}";
                r.Title = $"{row["StockNumber"]} {row["StockLocNumber"]}";
                r.SubTitle = $"{row["StockName"]} {row["StockLocName"]}";
                result.Add(r);
            }

            return result;
        }
        public override LookupType LookupType => LookupType.basic;

        /// <summary>
        /// TOP 200 caps each query. Because the WHERE tests t2.FDeleted, stocks with no matching
        /// place row are left out. The query ends in a WHERE clause so the methods can append AND
        /// conditions.
        /// </summary>
        private string Sql =>
@"
SELECT  TOP 200 t1.FItemID AS StockId ,
        t1.FNumber AS StockNumber ,
        t1.FName AS StockName ,
        t2.FSPID AS StockLocId ,
        t2.FNumber AS StockLocNumber ,
        t2.FName AS StockLocName
FROM    dbo.t_Stock t1
        LEFT JOIN dbo.t_StockPlace t2 ON t1.FSPGroupID = t2.FSPGroupID
WHERE t1.FDeleted = 0 AND t2.FDeleted = 0 
";

        public override DataTable QueryBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql =
                $"{Sql} AND (t1.FNumber LIKE '%{filter}%' OR t1.FName LIKE '%{filter}%' OR t2.FNumber LIKE '%{filter}%' OR t2.FName LIKE '%{filter}%')";
            return ErpInterface.QueryData(sql);
        }


        public override DataTable GetBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            // The filter must be non-null and contain an underscore, or Split or split[1] throws.
            // Only the first two pieces are used.
            var split = filter.Split("_");
            var sql =
                $"{Sql} AND (t1.FItemID = '{split[0]}' AND t2.FSPID = '{split[1]}')";
            return ErpInterface.QueryData(sql);
        }


        public override DataTable QueryCustomData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            // Same split as GetBasicData, but the pieces are matched against stock and place
            // numbers. A number that itself contains an underscore would be cut in the wrong
            // place.
            var split = filter.Split("_");
            var sql =
                $"{Sql} AND (t1.FNumber = '{split[0]}' AND t2.FNumber = '{split[1]}')";
            return ErpInterface.QueryData(sql);
        }


        public override string LookupKey { get; } = "t_stock";

        public PdaStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

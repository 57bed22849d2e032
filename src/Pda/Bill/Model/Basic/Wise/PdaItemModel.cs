/*
 * Answers item lookups from t_ICItem left-joined to t_MeasureUnit, returning item id, number,
 * name, unit details and several management flags. QueryBasicData searches number or name by
 * substring and GetBasicData fetches by id, and both append to the same base query.
 * GetLookupOutput turns either result into list entries by reading the aliased column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaItemModel : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// TOP 100 caps both the search and the id fetch. The LEFT JOIN keeps items that have no
        /// unit, with their unit columns null.
        /// </summary>
        private string Sql => @"
SELECT  Top 100 t1.FItemID ,
        t1.FNumber AS FItemNumber ,
        t1.FName AS FItemName ,
        t2.FItemID AS FUnitId ,
        t2.FNumber AS FUnitNumber ,
        t2.FName AS FUnitName ,
        t1.FDefaultLoc ,
        t1.FBatchManager ,
        t1.FIsSnManage ,
        t1.FISKFPeriod
FROM    t_ICItem t1
        LEFT JOIN t_MeasureUnit t2 ON t1.FUnitID = t2.FItemID
WHERE   t1.FDeleted = 0
";

        public override string LookupKey => "t_ICItem";

        public override Enum.LookupType LookupType => Enum.LookupType.basic;

        public override DataTable QueryBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = $"{Sql} AND (t1.FNumber LIKE '%{filter}%' OR t1.FName LIKE '%{filter}%')";
            return ErpInterface.QueryData(sql);
        }

        public override DataTable GetBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            string sql = Sql + " AND t1.FItemID = '" + filter + "'";
            return ErpInterface.QueryData(sql);
        }

        /// <summary>
        /// The override is needed because number and name are aliased as FItemNumber and FItemName.
        /// "FItemId" still finds the FItemID column because DataTable name lookup falls back to a
        /// case-insensitive match, and DBNull values interpolate as empty strings.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> outputs = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var temp = new PdaLookupOutput();
                temp.Key = $"{row["FItemId"]}";
                temp.Title = $"{row["FItemNumber"]}";
                temp.SubTitle = $"{row["FItemName"]}";
                outputs.Add(temp);
            }
            return outputs;
        }

        public PdaItemModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

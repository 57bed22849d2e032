/*
 * Answers lookups over t_Item rows of item class 3007, either as a substring search on number or
 * name or as an exact id fetch, both run through ErpInterface.QueryData.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaItem3007Model : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// The base query forces index uk_Item2 and keeps only detail, non-deleted rows. Its
        /// trailing space lets both methods append AND clauses directly.
        /// </summary>
        private string Sql => "SELECT  t1.FItemID, t1.FNumber, t1.FName " +
                                     " FROM t_Item t1  with(index (uk_Item2)) " +
                                     "WHERE (FItemClassID = 3007 AND t1.FDetail=1  AND t1.FDeleteD=0) ";

        public override string LookupKey => "t_Item3007";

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
            // A null filter concatenates as empty, which produces FItemID = '' in the query.
            string sql = Sql + " AND t1.FItemID = '" + filter + "'";
            return ErpInterface.QueryData(sql);
        }


        public PdaItem3007Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

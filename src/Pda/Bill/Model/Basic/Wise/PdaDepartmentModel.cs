/*
 * Answers department lookups by querying non-deleted t_Department rows through
 * ErpInterface.QueryData, either as a substring search on number or name or as an exact fetch by
 * internal id.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaDepartmentModel : PdaWiseBasicLookupModel
    {
        private string Sql => "SELECT FItemId, FNumber, FName FROM t_Department WHERE FDeleted = 0 ";

        public override DataTable QueryBasicData(long tranId, string filter)
        {
            // Doubling single quotes keeps the input inside the SQL literal. A null filter
            // interpolates as empty, which gives LIKE '%%' and matches every non-deleted
            // department.
            filter = filter?.Replace("'", "''");
            var sql = $"{Sql} AND (FNumber LIKE '%{filter}%' OR FName LIKE '%{filter}%')";
            return ErpInterface.QueryData(sql);
        }

        public override DataTable GetBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            string sql = Sql + " AND FItemID = '" + filter + "'";
            return ErpInterface.QueryData(sql);
        }

        public override string LookupKey => "t_Department";

        public override Enum.LookupType LookupType => Enum.LookupType.basic;


        public PdaDepartmentModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

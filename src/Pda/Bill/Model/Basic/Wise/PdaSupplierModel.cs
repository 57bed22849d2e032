/*
 * Looks up non-deleted suppliers in t_Supplier by a substring of number or name, or by exact
 * FItemID. Each method appends one AND condition to a fixed query.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaSupplierModel : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// Ends in a WHERE clause with a trailing space, so both methods can append ' AND ...'
        /// directly.
        /// </summary>
        private string Sql => $"SELECT FItemId, FNumber, FName FROM t_Supplier WHERE FDeleted = 0 ";

        public override string LookupKey => "t_Supplier";

        public override LookupType LookupType => LookupType.basic;

        public override DataTable QueryBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            // The ORs are parenthesized so the FDeleted = 0 check applies to both. A null filter
            // gives '%%'.
            var sql =
                $"{Sql} AND (FNumber LIKE '%{filter}%' OR FName LIKE '%{filter}%')";
            return ErpInterface.QueryData(sql);
        }


        public override DataTable GetBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = $"{Sql} AND FItemID = '{filter}'";
            return ErpInterface.QueryData(sql);
        }

        public PdaSupplierModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

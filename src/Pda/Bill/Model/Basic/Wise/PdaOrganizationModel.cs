/*
 * Looks up organizations by joining t_Item to t_Organization. It fills the single placeholder in a
 * shared query with either a number/name search or an exact id match.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaOrganizationModel : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// The {0} slot sits in parentheses, so the OR of the search condition stays inside the
        /// fixed AND chain. The table hint makes SQL Server use index uk_Item2.
        /// </summary>
        private string Sql =>
@"
SELECT  t1.FItemID, x2.FNumber, x2.FName
FROM    t_Item t1 WITH ( INDEX ( uk_Item2 ) )
        LEFT JOIN t_Organization x2 ON t1.FItemID = x2.FItemID
WHERE   FItemClassID = 1
        AND t1.FDetail = 1
        AND FStatus = 1072
        AND t1.FDeleted = 0
        AND ({0})
ORDER BY t1.FNumber
";

        public override string LookupKey => "t_Organization";

        public override LookupType LookupType => LookupType.basic;
        public override DataTable QueryBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            // A null filter gives LIKE '%%', matching every row with a non-null number or name.
            var sql = string.Format(Sql, $"x2.FNumber LIKE '%{filter}%' OR x2.FName LIKE '%{filter}%'");
            return ErpInterface.QueryData(sql);
        }


        public override DataTable GetBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = string.Format(Sql, $" x2.FItemID = '{filter}'");
            return ErpInterface.QueryData(sql);
        }

        public PdaOrganizationModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

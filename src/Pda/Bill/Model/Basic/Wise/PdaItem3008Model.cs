/*
 * Answers lookups over t_Item rows of item class 3008 by filling the {0} placeholder in one of two
 * fixed query templates, one for substring search and one for exact id, then running the result
 * through ErpInterface.QueryData.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaItem3008Model : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// string.Format puts the same filter into both LIKE patterns, and results come back
        /// ordered by number.
        /// </summary>
        private string Sql => @"
SELECT  t1.FItemID, t1.FNumber, t1.FName
FROM    t_Item t1 WITH ( INDEX ( uk_Item2 ) )
WHERE   FItemClassID = 3008
        AND t1.FDetail = 1
        AND ( (t1.FNumber LIKE '%{0}%'
              OR t1.FName LIKE '%{0}%')
            )
        AND t1.FDeleted = 0
ORDER BY t1.FNumber
";

        private string SqlId => @"
SELECT  t1.FItemID, t1.FNumber, t1.FName
FROM    t_Item t1 WITH ( INDEX ( uk_Item2 ) )
WHERE   FItemClassID = 3008
        AND t1.FDetail = 1
        AND t1.FItemID = '{0}'
        AND t1.FDeleted = 0
ORDER BY t1.FNumber
";

        public override string LookupKey => "t_item3008";

        public override Enum.LookupType LookupType => Enum.LookupType.basic;

        public override DataTable QueryBasicData(long tranId, string filter)
        {
            // Quotes are doubled before formatting, so a'b becomes a''b. A null filter formats as
            // empty, so the search returns every class 3008 detail row that is not deleted.
            string sql = string.Format(Sql, filter?.Replace("'", "''"));
            return ErpInterface.QueryData(sql);
        }

        public override DataTable GetBasicData(long tranId, string filter)
        {
            string sql = string.Format(SqlId, filter?.Replace("'", "''"));
            return ErpInterface.QueryData(sql);
        }

        public PdaItem3008Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

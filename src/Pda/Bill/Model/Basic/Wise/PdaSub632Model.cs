/*
 * Looks up type-632 t_SubMessage entries with their FSpec, by a substring of number or name or by
 * exact FInterID. No ids are excluded.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaSub632Model : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// The WHERE fixes FDeleted to 0 and FTypeID to 632, so those selected columns are the same
        /// in every row. The filter appears twice, in the FID pattern and in the FName pattern.
        /// </summary>
        private string Sql =>
@"
SELECT  FDeleted ,
        FTypeID ,
        FInterID FItemID ,
        FID FNumber ,
        FName ,
        FSpec
FROM    t_SubMessage
WHERE   FInterID > 0
        AND FDeleted = 0
        AND FTypeID = 632
        AND (FID LIKE '%{0}%' OR FName LIKE '%{0}%')
ORDER BY FID
";

        private string SqlId =>
@"
SELECT  FDeleted ,
        FTypeID ,
        FInterID FItemID ,
        FID FNumber ,
        FName ,
        FSpec
FROM    t_SubMessage
WHERE   FInterID > 0
        AND FDeleted = 0
        AND FTypeID = 632
        AND FInterID = '{0}'
ORDER BY FID
";

        public override string LookupKey => "t_submessage632";

        public override LookupType LookupType => LookupType.basic;

        /// <summary>
        /// Quotes are doubled before formatting so the filter stays inside the LIKE literals. A
        /// null filter searches with '%%'.
        /// </summary>
        public override DataTable QueryBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = string.Format(Sql, filter);
            return ErpInterface.QueryData(sql);
        }

        public override DataTable GetBasicData(long tranId, string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = string.Format(SqlId, filter);
            return ErpInterface.QueryData(sql);
        }

        public PdaSub632Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

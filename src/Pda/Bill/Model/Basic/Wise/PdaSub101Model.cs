/*
 * Looks up t_SubMessage entries of type 101 by a substring search or by exact id. It returns
 * FInterID, FID and FName under the names FItemID, FNumber and FName.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaSub101Model : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// The filter fills both {0} slots, so it is searched in FID and in FName. As a format
        /// argument, any braces in it are not parsed, and a null filter leaves '%%', which matches
        /// every row.
        /// </summary>
        private string Sql =>
@"
SELECT  FInterID FItemID ,
        FID FNumber ,
        FName
FROM    t_SubMessage
WHERE   FInterID > 0
        AND FDeleted = 0
        AND FTypeID = 101
        AND (FID LIKE '%{0}%' OR FName LIKE '%{0}%')
ORDER BY FID
";

        private string SqlId =>
@"
SELECT  FInterID FItemID ,
        FID FNumber ,
        FName
FROM    t_SubMessage
WHERE   FInterID > 0
        AND FDeleted = 0
        AND FTypeID = 101
        AND FInterID = '{0}'
ORDER BY FID
";

        public override string LookupKey => "t_submessage101";

        public override LookupType LookupType => LookupType.basic;

        public override DataTable QueryBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = string.Format(Sql, filter);
            return ErpInterface.QueryData(sql);
        }


        public override DataTable GetBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            var sql = string.Format(SqlId, filter);
            return ErpInterface.QueryData(sql);
        }

        public PdaSub101Model(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

/*
 * Looks up non-deleted measure units in t_MeasureUnit, with their unit group, by a substring of
 * number or name or by exact FItemID. Each method appends one AND condition to the fixed query and
 * runs it through ErpInterface.QueryData.
 */
using System;
using System.Data;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise
{
    public class PdaUnitModel : PdaWiseBasicLookupModel
    {
        /// <summary>
        /// sql
        /// </summary>
        private string Sql => "SELECT FItemID, FUnitGroupID, FNumber, FName FROM dbo.t_MeasureUnit t1 WHERE (FDeleted = 0)";

        /// <summary>
        /// 对应服务器端的实体
        /// </summary>
        public override string LookupKey => "t_MeasureUnit";

        /// <summary>
        /// 基础数据类型
        /// </summary>
        public override LookupType LookupType => LookupType.basic;

        /// <summary>
        /// 自定义方法 根据途额关键字
        /// </summary>
        public override DataTable QueryBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            // Parentheses keep the OR under the FDeleted check, and both columns go through the t1
            // alias declared in Sql. A null filter gives '%%', matching every unit with a non-null
            // number or name.
            var sql = $"{Sql} AND (t1.FNumber LIKE '%{filter}%' OR t1.FName LIKE '%{filter}%')";
            return ErpInterface.QueryData(sql);
        }

        /// <summary>
        /// 自定义方法 根据Id
        /// </summary>
        public override DataTable GetBasicData(long tranId,string filter)
        {
            filter = filter?.Replace("'", "''");
            // Exact match on FItemID, with the escaped filter in a quoted literal. No ordering is
            // applied.
            var sql = Sql + " AND t1.FItemID = '" + filter + "'";
            return ErpInterface.QueryData(sql);
        }

        /// <summary>
        /// 类初使化
        /// </summary>
        /// <param name="serviceProvider"></param>
        public PdaUnitModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

/*
 * Selects purchase receipt entries that can still be returned to the supplier under rule
 * STK_InStock-PUR_MRB, by overriding SourceQueryBase hooks. CalcBaseUnitQty subtracts the
 * already-returned base quantity from the received base quantity, using the two columns named in
 * GetExtraFieldKeys4CalcBaseUnitQty. The filters narrow rows by document status, cancel status and
 * FISGENFORIOS. A SQL check also requires a returnable material, an open quantity and an FWWInType
 * outside two codes.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 采购入库单 → 采购退料单(PUR_MRB) 查询实现
    /// 根据金蝶标准转换规则STK_InStock-PUR_MRB.rule配置生成
    /// </summary>
    public class STK_InStock_PUR_MRB : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "STK_InStock";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "PUR_MRB";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "STK_InStock-PUR_MRB";

        /// <summary>
        /// 物料ID字段名
        /// </summary>
        protected override string MaterialIdFieldName => "FMaterialId";

        /// <summary>
        /// 基本单位ID字段名
        /// </summary>
        protected override string BaseUnitIdFieldName => "FBaseUnitID";

        /// <summary>
        /// 单位ID字段名
        /// </summary>
        protected override string UnitIdFieldName => "FUnitID";

        /// <summary>
        /// 获取计算基本单位数量所需的额外字段
        /// </summary>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // CalcBaseUnitQty reads both keys, so renaming one here needs the same change there.
            return new List<string> {
            "FBaseUnitQty", // 基本单位数量
            "FBaseReturnJoinQty" // 基本单位退货联动数量
        };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FBaseUnitQty - FBaseReturnJoinQty
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // Null values convert to 0, so a receipt with no returns keeps its whole quantity.
            var baseUnitQty = Convert.ToDecimal(record["FBaseUnitQty"]); // 基本单位数量
            var baseReturnJoinQty = Convert.ToDecimal(record["FBaseReturnJoinQty"]); // 基本单位退货联动数量

            // The result is not floored. 50 received with 12 returned gives 38, and -10 with -4
            // gives -6.
            return baseUnitQty - baseReturnJoinQty;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // This uses the same three filters as the sales outbound to return rule, including
            // FISGENFORIOS compared with the boolean false.
            return new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"), // 单据状态已审核
                new QueryFilter("FCancelStatus", QueryType.Equals, "A"), // 作废状态
                new QueryFilter("FISGENFORIOS", QueryType.Equals, false) // 非委外生成
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // The check subtracts magnitudes, abs(FBaseUnitQty) - abs(FBaseReturnJoinQty) > 0. So
            // -10 with -4 passes, since 10 - 4 = 6, even though CalcBaseUnitQty returns -6 for it.
            // The material's FIsReturnMaterial must be '1', and rows whose FWWInType is PSI or MSI
            // are excluded.
            return @"FMaterialId.FIsReturnMaterial = '1' and  abs(FBaseUnitQty) - abs(FBaseReturnJoinQty)>0 And FWWInType <> 'PSI' And FWWInType <> 'MSI'      
";
        }
    }
}

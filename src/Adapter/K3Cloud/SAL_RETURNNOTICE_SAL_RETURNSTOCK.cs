/*
 * Selects return notice entries that can still become a sales return under rule
 * SalReturnNotice-SalReturnStock, by overriding SourceQueryBase hooks. The material, base unit and
 * unit field names differ from those in the outbound rules and are passed on as written.
 * CalcBaseUnitQty subtracts the already-returned stock base quantity from the stock base quantity.
 * The filters and a SQL comparison keep approved rows whose base quantity is not fully returned.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 退货通知单 → 销售退货单(SAL_RETURNSTOCK) 查询实现
    /// 根据金蝶标准转换规则SalReturnNotice-SalReturnStock.rule配置生成
    /// </summary>
    public class SAL_RETURNNOTICE_SAL_RETURNSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SAL_RETURNNOTICE";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "SAL_RETURNSTOCK";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "SalReturnNotice-SalReturnStock";

        /// <summary>
        /// 物料ID字段名
        /// </summary>
        protected override string MaterialIdFieldName => "FMaterialId";

        /// <summary>
        /// 基本单位ID字段名
        /// </summary>
        protected override string BaseUnitIdFieldName => "FASEUNITID";

        /// <summary>
        /// 单位ID字段名
        /// </summary>
        protected override string UnitIdFieldName => "FStockUnitID";

        /// <summary>
        /// 获取计算基本单位数量所需的额外字段
        /// </summary>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // CalcBaseUnitQty reads exactly these two keys, so they must match the names used
            // there.
            return new List<string> {
                "FStockBaseQty", // 库存基本单位数量
            "FStockBaseJoinRetQty" // 库存基本单位已退货数量
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FStockBaseQty - FStockBaseJoinRetQty
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            var stockBaseQty = Convert.ToDecimal(record["FStockBaseQty"]); // 库存基本单位数量
            // A null returned quantity converts to 0, so the full stock base quantity counts as
            // open.
            var stockBaseJoinRetQty = Convert.ToDecimal(record["FStockBaseJoinRetQty"]); // 库存基本单位已退货数量

            // The result is unclamped. 20 on the notice with 8 already returned leaves 12, and an
            // over-returned line yields a negative value.
            return stockBaseQty - stockBaseJoinRetQty;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // Closure is checked through FBillCloseStatus here, while the delivery notice rules
            // use FCLOSESTATUS.
            return new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"), // 单据状态已审核
                new QueryFilter("FCancelStatus", QueryType.Equals, "A"), // 作废状态
                new QueryFilter("FBillCloseStatus", QueryType.Equals, "A") // 业务关闭状态
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // Compares FBaseUnitQty with FBaseJoinRetQty by magnitude. 6 against 2 keeps the row
            // and 6 against 6 drops it.
            return "abs(FBaseUnitQty) > abs(FBaseJoinRetQty)";
        }
    }
}

/*
 * Selects sales outbound entries that can still be returned under rule OutStock-SalReturnStock, by
 * overriding SourceQueryBase hooks. GetExtraFieldKeys4CalcBaseUnitQty names the three quantities
 * that CalcBaseUnitQty subtracts to get the returnable base quantity. The filters narrow rows by
 * document status, cancel status and the FISGENFORIOS flag, plus a SQL comparison of sold against
 * returned quantity.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 销售出库单 → 销售退货单(SAL_RETURNSTOCK) 查询实现
    /// 根据金蝶标准转换规则OutStock-SalReturnStock.rule配置生成
    /// </summary>
    public class SAL_OUTSTOCK_SAL_RETURNSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SAL_OUTSTOCK";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "SAL_RETURNSTOCK";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "OutStock-SalReturnStock";

        /// <summary>
        /// 物料ID字段名
        /// </summary>
        protected override string MaterialIdFieldName => "FMaterialID";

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
            // CalcBaseUnitQty reads all three keys. If one is dropped here but still read there,
            // the lookup can throw KeyNotFoundException.
            return new List<string> {
                "FBaseUnitQty", // 基本单位数量
            "FStockBaseReturnQty", // 库存基本单位已退货数量
            "FWRITEOFFSTOCKBASEQTY" // 核销库存基本数量
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FBaseUnitQty - FStockBaseReturnQty - FWRITEOFFSTOCKBASEQTY
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // A null field converts to 0, so a line with no return or write-off recorded keeps its
            // full quantity.
            var baseUnitQty = Convert.ToDecimal(record["FBaseUnitQty"]); // 基本单位数量
            var stockBaseReturnQty = Convert.ToDecimal(record["FStockBaseReturnQty"]); // 库存基本单位已退货数量
            var writeOffStockBaseQty = Convert.ToDecimal(record["FWRITEOFFSTOCKBASEQTY"]); // 核销库存基本数量

            // No floor is applied. 100 shipped, 20 returned and 5 written off gives 75, and if
            // returns and write-offs exceed the shipment the result goes negative.
            return baseUnitQty - stockBaseReturnQty - writeOffStockBaseQty;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // FISGENFORIOS is compared with the boolean false rather than with a string code,
            // unlike the status filters beside it.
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
            // Using abs on both sides lets negative outbound lines pass as well. For example, -8
            // sold with -3 returned passes because 8 > 3, while equal magnitudes drop the row.
            return "abs(FSalBaseQty) > abs(FBaseReturnQty)";
        }
    }
}

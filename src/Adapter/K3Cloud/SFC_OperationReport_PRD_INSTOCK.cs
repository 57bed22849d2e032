/*
 * Selects operation report rows that can still be put into production stock under rule
 * SFC_OPTRPT2INSTOCK, by overriding SourceQueryBase hooks with fixed identifiers and field names.
 * CalcBaseUnitQty adds the unstocked qualified quantity to the unstocked failed quantity, reading
 * the four columns listed by GetExtraFieldKeys4CalcBaseUnitQty. The filters exclude two
 * FUnPackingMark values and require approved, non-cancel-flagged rows. No custom SQL condition is
 * added.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 工序汇报单 → 生产入库单(PRD_INSTOCK) 查询实现
    /// 根据金蝶标准转换规则SFC_OPTRPT2INSTOCK.rule配置生成
    /// </summary>
    public class SFC_OperationReport_PRD_INSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SFC_OperationReport";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "PRD_INSTOCK";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "SFC_OPTRPT2INSTOCK";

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
        protected override string UnitIdFieldName => "FPrdUnitID";

        /// <summary>
        /// 获取计算基本单位数量所需的额外字段
        /// </summary>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // These four keys feed CalcBaseUnitQty, which reads every one of them.
            return new List<string> {
            "FBaseQuaQty", // 基本合格品数量
            "FBaseStockInQuaSelQty", // 基本入库合格品已选数量
            "FBaseFailQty", // 基本不良品数量
            "FBaseStockInFailSelQty" // 基本入库不良品已选数量
        };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FBaseQuaQty - FBaseStockInQuaSelQty + FBaseFailQty - FBaseStockInFailSelQty
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // Each value goes through Convert.ToDecimal, so a null field counts as 0.
            var baseQuaQty = Convert.ToDecimal(record["FBaseQuaQty"]); // 基本合格品数量
            var baseStockInQuaSelQty = Convert.ToDecimal(record["FBaseStockInQuaSelQty"]); // 基本入库合格品已选数量
            var baseFailQty = Convert.ToDecimal(record["FBaseFailQty"]); // 基本不良品数量
            var baseStockInFailSelQty = Convert.ToDecimal(record["FBaseStockInFailSelQty"]); // 基本入库不良品已选数量

            // The open qualified and open failed quantities are summed without a floor. 80 good
            // with 50 already selected plus 5 failed with 2 selected gives 30 + 3 = 33. If one
            // part is over-selected it reduces the other, for example 30 + (-1) = 29.
            return baseQuaQty - baseStockInQuaSelQty + baseFailQty - baseStockInFailSelQty;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // The two FUnPackingMark filters each exclude one code, so a row passes only when the
            // mark is neither B nor C.
            return new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"), // 单据状态已审核
                new QueryFilter("FCancelStatus", QueryType.Equals, "A"), // 作废状态
                new QueryFilter("FUnPackingMark", QueryType.NotEquals, "B"), // 非拆单标记B
                new QueryFilter("FUnPackingMark", QueryType.NotEquals, "C") // 非拆单标记C
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // Returns an empty string, so this rule supplies no SQL fragment. Quantity limits
            // depend only on the filters and CalcBaseUnitQty.
            return "";
        }
    }
}

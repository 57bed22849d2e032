/*
 * Describes the source side of turning production order entries into production reports under rule
 * PRD_MO2MORPT. It keeps status "C", unsuspended rows whose FStatus is '4' or '5' and whose
 * first-inspection settings allow reporting. It computes the still-reportable base quantity, which
 * never goes below zero.
 */
namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 生产订单转生产汇报单
    /// </summary>
    public class PRD_MO_PRD_MORPT : SourceQueryBase
    {
        /// <summary>
        /// 源单主表id
        /// </summary>
        public override string SourceFormId => "PRD_MO";

        /// <summary>
        /// 目标单
        /// </summary>
        public override string TargetFormId => "PRD_MORPT";

        /// <summary>
        /// 转换规则id
        /// </summary>
        public override string RuleId => "PRD_MO2MORPT";

        /// <summary>
        /// 物料id字段名
        /// </summary>
        protected override string MaterialIdFieldName => "FMaterialId";

        /// <summary>
        /// 基本单位id字段名
        /// </summary>
        protected override string BaseUnitIdFieldName => "FBaseUnitId";

        /// <summary>
        /// 单位id字段名
        /// </summary>
        protected override string UnitIdFieldName => "FUnitId";

        /// <summary>
        /// 用于计算基本单位数量而单语额外查询的字段
        /// </summary>
        /// <returns></returns>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // Each key is read once in CalcBaseUnitQty, and a missing key makes that indexer
            // throw.
            return new List<string>()
            {
                "FBaseUnitQty",
                "FRepQuaSelQty",
                "FBaseRepairQty",
                "FBaseReStkQty"
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra,
            ILogger logger, IMemoryCache memoryCache)
        {
            var baseUnitQty = Convert.ToDecimal(record["FBaseUnitQty"]);
            var repQuaSelQty = Convert.ToDecimal(record["FRepQuaSelQty"]);
            var baseRepairQty = Convert.ToDecimal(record["FBaseRepairQty"]);
            var baseReStkQty = Convert.ToDecimal(record["FBaseReStkQty"]);
            // Reportable amount is the planned base quantity minus the qualified quantity already
            // reported, plus repaired and returned quantities: 100 - 70 + 5 + 3 = 38.
            var qty = baseUnitQty - repQuaSelQty + baseRepairQty + baseReStkQty;
            // Negative results become 0: 100 planned with 120 already reported gives 0, not -20.
            return qty > 0 ? qty : 0;
        }

        /// <summary>
        /// 附加查询条件
        /// </summary>
        /// <returns></returns>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // The two FStatus filters carry the group name FStatusGroup, which none of the other
            // filters has.
            return new List<QueryFilter>
            {
                new("FDocumentStatus", QueryType.Equals, "C"),
                new("FStatus", QueryType.Equals, "4", "FStatusGroup"), // 制令单状态已下达
                new("FStatus", QueryType.Equals, "5", "FStatusGroup"),
                new("FIsSuspend", QueryType.Equals, "0")
            };
        }

        /// <summary>
        /// 附加自定义查询
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // Passes rows whose stock-in limit minus reported qualified quantity, plus repaired
            // and returned quantity, is positive. The row also needs one of: FIsFirstInspect '0';
            // '1' with control type '2'; or control type '1' with FFirstInspectStatus 'A' or 'D'.
            return """
                   ( FBaseStockInLimitH - FRepQuaSelQty + FBaseRepairQty+  FBaseReStkQty > 0 )   And ( ( FIsFirstInspect = '1' And  ((  FFirstQCControlType='1' AND (FFirstInspectStatus ='A'  Or FFirstInspectStatus ='D')) OR FFirstQCControlType='2') )  Or  FIsFirstInspect = '0' )
                   """;
        }
    }
}

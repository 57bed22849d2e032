/*
 * Describes the source side of turning production report entries into production in-stock
 * documents under rule PRD_MORPT2INSTOCK. Rows are limited to document status "C" and to an SQL
 * condition that branches on FQAIP and checks first-inspection state on the linked order entry.
 * CalcBaseUnitQty starts from either the qualified or the finished quantity, depending on
 * FCheckProduct, and subtracts every quantity already selected into stock.
 */
namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 汇报单转生产入库单
    /// </summary>
    public class PRD_MORPT_PRD_INSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单主表id
        /// </summary>
        public override string SourceFormId => "PRD_MORPT";

        /// <summary>
        /// 目标单
        /// </summary>
        public override string TargetFormId => "PRD_INSTOCK";

        /// <summary>
        /// 转换规则id
        /// </summary>
        public override string RuleId => "PRD_MORPT2INSTOCK";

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
        protected override string UnitIdFieldName => "FUnitID";

        /// <summary>
        /// 用于计算基本单位数量而单语额外查询的字段
        /// </summary>
        /// <returns></returns>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // Lists every key read in CalcBaseUnitQty. This includes the FCheckProduct flag that
            // picks the branch and FBaseQuaQty, which only the checked branch uses.
            return new List<string>()
            {
                "FBaseFinishQty",
                "FBaseStockInQuaSelQty",
                "FBaseStockInFailSelQty",
                "FBaseSelScrapInQty",
                "FBaseStockInReMadeSelQty",
                "FCheckProduct",
                "FBaseQuaQty"
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra,
            ILogger logger, IMemoryCache memoryCache)
        {
            // When the product is checked, only the qualified quantity counts: 80 qualified minus
            // 30 qualified, 5 failed, 0 scrap and 5 remade already selected leaves 40.
            if (Convert.ToBoolean(record["FCheckProduct"]))
            {
                return Convert.ToDecimal(record["FBaseQuaQty"])
                       - Convert.ToDecimal(record["FBaseStockInQuaSelQty"])
                       - Convert.ToDecimal(record["FBaseStockInFailSelQty"])
                       - Convert.ToDecimal(record["FBaseSelScrapInQty"])
                       - Convert.ToDecimal(record["FBaseStockInReMadeSelQty"]);
            }

            // Unchecked rows start from the finished quantity instead: 100 minus 30, 10, 0 and 0
            // gives 60. Neither branch clamps a negative result.
            return Convert.ToDecimal(record["FBaseFinishQty"])
                   - Convert.ToDecimal(record["FBaseStockInQuaSelQty"])
                   - Convert.ToDecimal(record["FBaseStockInFailSelQty"])
                   - Convert.ToDecimal(record["FBaseSelScrapInQty"])
                   - Convert.ToDecimal(record["FBaseStockInReMadeSelQty"]);
        }

        /// <summary>
        /// 附加查询条件
        /// </summary>
        /// <returns></returns>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            return new List<QueryFilter>()
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C")
            };
        }

        /// <summary>
        /// 附加自定义查询
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // A row passes when FQAIP is 'A' and any of the qualified, failed, remade or scrap
            // quantities has an unselected remainder. It also passes when FQAIP is 'B' and the
            // finished quantity minus all four selected quantities is positive. In both cases the
            // order entry must have FISFIRSTINSPECT '0', or '1' with FFIRSTINSPECTSTATUS 'D'.
            return
                """
                ((FQAIP = 'A' AND ((FBaseQuaQty-FBaseStockInQuaSelQty > 0) OR (FBaseFailQty - FBaseStockInFailSelQty > 0) OR (FBaseReMadeQty  - FBaseStockInReMadeSelQty  > 0)  OR (FBaseScrapQty - FBaseSelScrapInQty > 0))) OR 
                (FQAIP = 'B' AND (FBaseFinishQty - FBaseStockInQuaSelQty - FBaseStockInFailSelQty - FBaseSelScrapInQty -FBaseStockInReMadeSelQty  > 0)))  
                AND EXISTS (SELECT 1 FROM T_PRD_MOENTRY_Q MOEQ WHERE (MOEQ.FISFIRSTINSPECT='0' OR (MOEQ.FISFIRSTINSPECT='1'  AND MOEQ.FFIRSTINSPECTSTATUS='D')) AND MOEQ.FENTRYID=FMOENTRYID) 
                """;
        }
    }
}

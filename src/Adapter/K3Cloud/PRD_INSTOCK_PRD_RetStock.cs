/*
 * Describes the source side of converting production in-stock entries into return-stock documents
 * under rule InStock2ReStockConvert. It names the material and unit fields, limits rows to
 * document status "C" plus a raw SQL condition, and computes how much base-unit quantity each
 * entry still has open for return.
 */
namespace Lanvirex.Application.Adapter.K3Cloud
{
    public class PRD_INSTOCK_PRD_RetStock : SourceQueryBase
    {
        /// <summary>
        /// 源单主表id
        /// </summary>
        public override string SourceFormId => "PRD_INSTOCK";

        /// <summary>
        /// 目标单
        /// </summary>
        public override string TargetFormId => "PRD_RetStock";

        /// <summary>
        /// 转换规则id
        /// </summary>
        public override string RuleId => "InStock2ReStockConvert";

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
            // Both keys are read back from the record in CalcBaseUnitQty, so removing one here
            // makes the dictionary indexer there throw KeyNotFoundException.
            return new List<string>()
            {
                "FBasePrdRealQty",
                "FBaseSelReStkQty",
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra,
            ILogger logger, IMemoryCache memoryCache)
        {
            // Open quantity is the real in-stock quantity minus what is already selected for
            // return: 100 real and 30 selected gives 70. No lower bound is applied here, but the
            // custom SQL filter only admits rows where the first value exceeds the second.
            return Convert.ToDecimal(record["FBasePrdRealQty"]) - Convert.ToDecimal(record["FBaseSelReStkQty"]);
        }

        /// <summary>
        /// 附加查询条件
        /// </summary>
        /// <returns></returns>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // This is the only equality filter. The quantity, order-status, suspension and
            // outsourcing conditions live in the raw SQL of GetAdditionalCustomerFilter instead.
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
            // FIsSuspend ='0'没有 挂起
            // FEntrustInStockId=0 非 委外
            // 制令单状态是已下达或已完工
            return """FBasePrdRealQty > FBaseSelReStkQty AND EXISTS(SELECT 1 FROM T_PRD_MOENTRY TM INNER JOIN T_PRD_MOENTRY_A TMA ON TM.FENTRYID = TMA.FENTRYID INNER JOIN T_PRD_MOENTRY_Q TMQ ON TM.FENTRYID = TMQ.FENTRYID WHERE TM.FENTRYID = FMoEntryId AND (TMA.FSTATUS IN ('4','5') OR (TMA.FSTATUS=6 AND TMQ.FCLOSETYPE='A') ) AND FIsSuspend ='0')  AND  FEntrustInStockId = 0 """;
        }
    }
}

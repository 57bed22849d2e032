/*
 * Describes the source side of creating inspection bills from production report entries under rule
 * QM_PRDMoRpt2Inspect. It selects status "C" rows that still have finished quantity not yet sent
 * to inspection and computes that remainder in base units.
 */
namespace Lanvirex.Application.Adapter.K3Cloud
{
    public class PRD_MORPT_QM_InspectBill : SourceQueryBase
    {
        /// <summary>
        /// 源单主表id
        /// </summary>
        public override string SourceFormId => "PRD_MORPT";

        /// <summary>
        /// 目标单
        /// </summary>
        public override string TargetFormId => "QM_InspectBill";

        /// <summary>
        /// 转换规则id
        /// </summary>
        public override string RuleId => "QM_PRDMoRpt2Inspect";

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
            // These are the two keys subtracted in CalcBaseUnitQty; the record indexer there
            // throws if either is absent.
            return new List<string>()
            {
                "FBaseFinishQty",
                "FBaseSelInspectQty",
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra,
            ILogger logger, IMemoryCache memoryCache)
        {
            // Uninspected remainder: 50 finished with 20 already selected for inspection gives 30.
            // The custom filter only passes rows where this difference is positive.
            return Convert.ToDecimal(record["FBaseFinishQty"]) - Convert.ToDecimal(record["FBaseSelInspectQty"]);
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
            // Beyond a positive remainder, a row needs FCheckProduct '1' or FIsFirstinspect '1',
            // and its order entry must have FSTATUS '4' or '5' in T_PRD_MOENTRY_A.
            return """
                   ( FBaseFinishQty - FBaseSelInspectQty > 0  ) 
                   AND ( FCheckProduct = '1'  Or FIsFirstinspect ='1' ) 
                   AND EXISTS (SELECT 1 FROM T_PRD_MOENTRY_A MOEA WHERE (MOEA.FSTATUS='4' OR MOEA.FSTATUS='5') AND MOEA.FENTRYID=FMOENTRYID)   
                   """;
        }
    }
}

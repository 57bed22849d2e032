/*
 * Describes the source side of turning production order entries into production in-stock documents
 * under rule PRD_MO2INSTOCK. Rows are filtered by document status, FStatus '4' and FIsSuspend '0'.
 * Raw SQL then separates unchecked, checked and FQAIP 'B' products and requires a cleared first
 * inspection. CalcBaseUnitQty follows a similar split, adding back returned stock only when the
 * product is unchecked or FQAIP is 'B'.
 */
namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 生产订单转生产入库单
    /// </summary>
    public class PRD_MO_PRD_INSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单主表id
        /// </summary>
        public override string SourceFormId => "PRD_MO";

        /// <summary>
        /// 目标单
        /// </summary>
        public override string TargetFormId => "PRD_INSTOCK";

        /// <summary>
        /// 转换规则id
        /// </summary>
        public override string RuleId => "PRD_MO2INSTOCK";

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
            // FCheckProduct and FQAIP choose the branch in CalcBaseUnitQty; the other six keys are
            // the quantities it adds and subtracts.
            return new List<string>()
            {
                "FBaseUnitQty",
                "FStockInQuaSelQty",
                "FStockInFailSelQty",
                "FBaseStockInScrapSelQty",
                "FBaseStockInReMadeSelQty",
                "FBaseReStkQty",
                "FCheckProduct",
                "FQAIP"
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra,
            ILogger logger, IMemoryCache memoryCache)
        {
            // A null FQAIP becomes an empty string, so a checked product with no FQAIP takes this
            // branch just as one with 'A' does.
            if (Convert.ToBoolean(record["FCheckProduct"]) && (record["FQAIP"]?.ToString() ?? "") != "B")
            {
                // Checked quantity: 100 base minus 40 qualified, 5 failed, 0 scrap and 0 remade
                // already selected gives 55.
                return Convert.ToDecimal(record["FBaseUnitQty"]) - Convert.ToDecimal(record["FStockInQuaSelQty"]) -
                       Convert.ToDecimal(record["FStockInFailSelQty"]) - Convert.ToDecimal(record["FBaseStockInScrapSelQty"]) -
                       Convert.ToDecimal(record["FBaseStockInReMadeSelQty"]);
            }

            // This is the same subtraction plus the returned quantity, so with 10 returned the
            // example above yields 65. Neither branch clamps a negative value.
            return Convert.ToDecimal(record["FBaseUnitQty"]) - Convert.ToDecimal(record["FStockInQuaSelQty"]) -
                   Convert.ToDecimal(record["FStockInFailSelQty"]) - Convert.ToDecimal(record["FBaseStockInScrapSelQty"]) -
                   Convert.ToDecimal(record["FBaseStockInReMadeSelQty"]) + Convert.ToDecimal(record["FBaseReStkQty"]);
        }

        /// <summary>
        /// 附加查询条件
        /// </summary>
        /// <returns></returns>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // Document status, order state and suspension are plain field filters here, so only
            // the quantity and inspection logic remain in the raw SQL string.
            return new List<QueryFilter>
            {
                new("FDocumentStatus", QueryType.Equals, "C"),
                new("FStatus", QueryType.Equals, "4"), // 制令单状态已下达
                new("FIsSuspend", QueryType.Equals, "0")
            };
        }

        /// <summary>
        /// 附加自定义查询
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // There are three alternatives. Unchecked products pass when the stock-in upper limit
            // minus all selected quantities plus returned stock is positive. Checked products pass
            // with any qualified, failed, remade or scrap remainder. Checked FQAIP 'B' products
            // are tested with the unchecked formula. Every row must also have FIsFirstInspect '0',
            // or '1' with FFirstInspectStatus 'D'.
            return """
                   (((FBaseStockInLimitH - FStockInQuaSelQty - FStockInFailSelQty - FBaseStockInScrapSelQty - FBaseStockInReMadeSelQty   + FBaseReStkQty > 0)AND  FCheckProduct ='0' )
                              OR
                            (((FRepQuaQty - FStockInQuaSelQty > 0) Or (FRepFailQty - FStockInFailSelQty > 0) Or (FBaseReMadeQty  - FBaseStockInReMadeSelQty  > 0) Or (FBaseScrapQty - FBaseStockInScrapSelQty > 0))AND  FCheckProduct = '1' )
                                     OR
                            ((FBaseStockInLimitH - FStockInQuaSelQty - FStockInFailSelQty - FBaseStockInScrapSelQty - FBaseStockInReMadeSelQty + FBaseReStkQty > 0)AND (FCheckProduct = '1' AND FQAIP='B')))  And ( FIsFirstInspect ='0' Or (FIsFirstInspect = '1'  And FFirstInspectStatus = 'D')) 
                   """;
        }
    }
}

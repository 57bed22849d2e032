/*
 * Selects operation plan rows that can still be reported under rule SFC_OPRTPLAN2OPTRRPT, by
 * overriding SourceQueryBase hooks. The material is read from FProductId and the unit from
 * FMOUnitId. CalcBaseUnitQty subtracts the reported and rework-transferred base quantities from
 * the operation's base quantity. The filters narrow rows by document status, operation cancel
 * state, suspension and FIsOutSrc, and the SQL check admits only FOperStatus 3, 4 or 5.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 工序计划单 → 工序汇报单(SFC_OperationReport) 查询实现
    /// 根据金蝶标准转换规则SFC_OPRTPLAN2OPTRRPT.rule配置生成
    /// </summary>
    public class SFC_OperationPlanning_SFC_OperationReport : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SFC_OperationPlanning";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "SFC_OperationReport";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "SFC_OPRTPLAN2OPTRRPT";

        /// <summary>
        /// 物料ID字段名
        /// </summary>
        protected override string MaterialIdFieldName => "FProductId";

        /// <summary>
        /// 基本单位ID字段名
        /// </summary>
        protected override string BaseUnitIdFieldName => "FBaseUnitId";

        /// <summary>
        /// 单位ID字段名
        /// </summary>
        protected override string UnitIdFieldName => "FMOUnitId";

        /// <summary>
        /// 获取计算基本单位数量所需的额外字段
        /// </summary>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // CalcBaseUnitQty reads all three keys, so they must stay in step with it.
            return new List<string> {
            "FOperHeadBaseQty", // 工序基本数量
            "FReportBaseQty", // 报工基本数量
            "FReTransOutBaseQty" // 返工转出基本数量
        };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FOperHeadBaseQty - FReportBaseQty - FReTransOutBaseQty
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // A null value on any of the three converts to 0 and drops out of the subtraction.
            var operHeadBaseQty = Convert.ToDecimal(record["FOperHeadBaseQty"]); // 工序基本数量
            var reportBaseQty = Convert.ToDecimal(record["FReportBaseQty"]); // 报工基本数量
            var reTransOutBaseQty = Convert.ToDecimal(record["FReTransOutBaseQty"]); // 返工转出基本数量

            // The result is unclamped. 100 planned, 60 reported and 10 transferred out for rework
            // leaves 30, and over-reporting gives a negative result.
            return operHeadBaseQty - reportBaseQty - reTransOutBaseQty;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // The filters mix value types: FMOIsSuspend is compared with the string "0", and
            // FIsOutSrc with the boolean false.
            return new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"), // 单据状态已审核
                new QueryFilter("FOperCancel", QueryType.Equals, "A"), // 工序作废状态
                new QueryFilter("FMOIsSuspend", QueryType.Equals, "0"), // 生产订单非挂起
                new QueryFilter("FIsOutSrc", QueryType.Equals, false) // 非外部来源
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // The condition admits only those three FOperStatus codes. Rows with any other status
            // are not fetched, whatever their quantity.
            return "(FOperStatus =  '3' Or FOperStatus =  '4' or FOperStatus =  '5')";
        }
    }
}

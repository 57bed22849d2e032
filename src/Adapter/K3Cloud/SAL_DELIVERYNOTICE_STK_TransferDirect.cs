/*
 * Selects delivery notice entries that can still be pushed to a direct transfer under rule
 * DeliveryNotice-StkTransferDirect, by overriding SourceQueryBase hooks with fixed identifiers,
 * field names and filters. CalcBaseUnitQty reads the two stock quantities listed by
 * GetExtraFieldKeys4CalcBaseUnitQty and returns what is left to transfer, floored at zero. The
 * status filters and a short SQL comparison narrow which rows are fetched.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 发货通知单 → 直接调拨单(STK_TransferDirect) 查询实现
    /// 根据金蝶标准转换规则DeliveryNotice-StkTransferDirect.rule配置生成
    /// </summary>
    public class SAL_DELIVERYNOTICE_STK_TransferDirect : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SAL_DELIVERYNOTICE";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "STK_TransferDirect";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "DeliveryNotice-StkTransferDirect";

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
            // These are the keys CalcBaseUnitQty indexes, so both places must name the same
            // columns.
            return new List<string> {
                "FStockBaseQty", // 库存基本单位数量
            "FStockBaseTransQty" // 库存基本单位调拨数量
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FStockBaseQty - FStockBaseTransQty
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // A null value converts to 0, which leaves the whole quantity open unless the
            // transferred amount is also set.
            var stockBaseQty = Convert.ToDecimal(record["FStockBaseQty"]); // 库存基本单位数量
            var stockBaseTransQty = Convert.ToDecimal(record["FStockBaseTransQty"]); // 库存基本单位调拨数量

            // The difference is floored at zero. 50 with 20 transferred gives 30, while 50 with 60
            // transferred gives 0.00 rather than -10.
            return (stockBaseQty - stockBaseTransQty) > 0 ? stockBaseQty - stockBaseTransQty : 0.00m;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // These are the same four status checks as the delivery notice to outbound rule:
            // FDocumentStatus C and the three state fields at A.
            return new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"), // 单据状态已审核
                new QueryFilter("FCLOSESTATUS", QueryType.Equals, "A"), // 业务关闭状态
                new QueryFilter("FCancelStatus", QueryType.Equals, "A"), // 作废状态
                new QueryFilter("FTerminationStatus", QueryType.Equals, "A") // 终止状态
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // The comparison is strict and uses no abs. An entry whose FBaseTransferQty equals its
            // FBaseUnitQty is excluded, and so is a negative line like -5 against 0. These are
            // base-unit fields, not the stock-base ones CalcBaseUnitQty reads.
            return "(FBaseUnitQty>FBaseTransferQty)";
        }
    }
}

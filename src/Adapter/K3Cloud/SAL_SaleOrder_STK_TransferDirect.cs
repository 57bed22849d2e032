/*
 * Selects sales order entries that can still be pushed to a direct transfer under rule
 * SaleOrder-StkTransferDirect, by overriding SourceQueryBase hooks. CalcBaseUnitQty reads the
 * single stock quantity named by GetExtraFieldKeys4CalcBaseUnitQty and floors it at zero. The
 * filters narrow rows by document, close, cancel and MRP status and by change flag, and a SQL
 * check requires a positive open quantity.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 销售订单 → 直接调拨单(STK_TransferDirect) 查询实现
    /// 根据金蝶标准转换规则SaleOrder-StkTransferDirect.rule配置生成
    /// </summary>
    public class SAL_SaleOrder_STK_TransferDirect : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SAL_SaleOrder";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "STK_TransferDirect";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "SaleOrder-StkTransferDirect";

        /// <summary>
        /// 物料ID字段名
        /// </summary>
        protected override string MaterialIdFieldName => "FMaterialId";

        /// <summary>
        /// 基本单位ID字段名
        /// </summary>
        protected override string BaseUnitIdFieldName => "FBaseUnitId";

        /// <summary>
        /// 单位ID字段名
        /// </summary>
        protected override string UnitIdFieldName => "FUnitID";

        /// <summary>
        /// 获取计算基本单位数量所需的额外字段
        /// </summary>
        protected override List<string> GetExtraFieldKeys4CalcBaseUnitQty()
        {
            // This is the only key CalcBaseUnitQty reads, so the two must stay in step.
            return new List<string> {
                "FStockBaseCanOutQty" // 库存基本可出库数量
            };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FStockBaseCanOutQty > 0 ? FStockBaseCanOutQty : 0
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // A null value converts to 0, which then returns 0.00.
            var stockBaseCanOutQty = Convert.ToDecimal(record["FStockBaseCanOutQty"]); // 库存基本可出库数量

            // Only positive quantities are kept. 12 gives 12, while 0 or -4 gives 0.00. Unlike the
            // outbound rule, this floor has no exception by material class.
            return stockBaseCanOutQty > 0 ? stockBaseCanOutQty : 0.00m;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            return new List<QueryFilter>
            {
                new QueryFilter("FDocumentStatus", QueryType.Equals, "C"), // 单据状态已审核
                new QueryFilter("FCloseStatus", QueryType.Equals, "A"), // 业务关闭状态
                new QueryFilter("FCancelStatus", QueryType.Equals, "A"), // 作废状态
                new QueryFilter("FMrpCloseStatus", QueryType.Equals, "A"), // MRP关闭状态
                new QueryFilter("FMrpTerminateStatus", QueryType.Equals, "A"), // MRP终止状态
                new QueryFilter("FMrpFreezeStatus", QueryType.Equals, "A"), // MRP冻结状态
                new QueryFilter("FChangeFlag", QueryType.NotEquals, "I"), // 变更标记非录入
                new QueryFilter("FChangeFlag", QueryType.NotEquals, "D", "") // 变更标记非删除
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // The SQL check uses FBaseCanOutQty, while CalcBaseUnitQty reads FStockBaseCanOutQty.
            // A row therefore needs a positive base-unit quantity before the stock-based amount is
            // computed.
            return "FBaseCanOutQty>0";
        }
    }
}

/*
 * Selects sales order entries that can still ship to a sales outbound under rule
 * SaleOrder-OutStock, by overriding SourceQueryBase hooks. GetExtraFieldKeys4CalcBaseUnitQty
 * requests the open outbound quantity and the material's FErpClsID under an alias. CalcBaseUnitQty
 * then reads both to decide whether a non-positive quantity is passed through or replaced by zero.
 * Status, MRP and change-flag filters narrow the rows. A SQL fragment keeps only orders whose
 * payment plans allow shipping.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 销售订单 → 销售出库单(SAL_OUTSTOCK) 查询实现
    /// 根据金蝶标准转换规则SaleOrder-OutStock.rule配置生成
    /// </summary>
    public class SAL_SaleOrder_SAL_OUTSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SAL_SaleOrder";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "SAL_OUTSTOCK";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "SaleOrder-OutStock";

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
            // The alias makes the material's FErpClsID come back as FMaterialIdErpClsID, which is
            // the key CalcBaseUnitQty reads. Changing one without the other breaks the lookup.
            return new List<string> {
                "FBaseCanOutQty", // 基本可出库数量
                "FMaterialId.FErpClsID AS FMaterialIdErpClsID" // 物料ERP分类ID
        };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FBaseCanOutQty > 0 ? FBaseCanOutQty : (FMaterialIdErpClsID == "6" ? FBaseCanOutQty : 0)
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            var baseCanOutQty = Convert.ToDecimal(record["FBaseCanOutQty"]); // 基本可出库数量
            // A null class becomes an empty string, which never matches "6".
            var materialIdErpClsId = (record["FMaterialIdErpClsID"]?.ToString() ?? ""); // 物料分类ID

            // A positive quantity passes through. A zero or negative one is kept only for class
            // "6", and otherwise 0.00 is returned. For example, 5 gives 5, -3 with class "6" gives
            // -3, and -3 with class "1" gives 0.
            return baseCanOutQty > 0 || materialIdErpClsId == "6" ? baseCanOutQty : 0.00m;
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
                new QueryFilter("FChangeFlag", QueryType.NotEquals, "I"), // 变更标记非录入
                new QueryFilter("FMrpCloseStatus", QueryType.Equals, "A"), // MRP关闭状态
                new QueryFilter("FMrpFreezeStatus", QueryType.Equals, "A"), // MRP冻结状态
                new QueryFilter("FMrpTerminateStatus", QueryType.Equals, "A"), // MRP终止状态
                new QueryFilter("FBusinessType", QueryType.NotEquals, "RETURNSO", "group1"), // 业务类型非退货
                new QueryFilter("FReturnType", QueryType.Equals, "SEND", "group1"), // 退货类型为发货
                new QueryFilter("FChangeFlag", QueryType.NotEquals, "D", "") // 变更标记非删除
            };
        }

        /// <summary>
        /// 获取额外的客户端过滤条件
        /// </summary>
        protected override string GetAdditionalCustomerFilter()
        {
            // Keeps an order only if its FID is in the union. The union covers orders with a plan
            // row at FControlSend OUTSTOCK and flag '1', and orders whose summed FRECADVANCEAMOUNT
            // equals summed FRecAmount over OUTSTOCK rows with some row flagged '0'. It also
            // covers orders with no OUTSTOCK plan row at all. For example, an order with OUTSTOCK
            // rows of 1000 due and 600 received, flagged '0', is excluded until the received
            // amount reaches 1000. The unqualified FID must resolve to the order in the enclosing
            // query.
            return @"(exists (select 1 from (
select c.FID from t_sal_orderPlan c where c.FControlSend='OUTSTOCK' and c.FISOUTSTOCKBYRECAMOUNT='1' 
union all 
select a.FID from t_sal_orderPlan a inner join 
(select sum(FRECADVANCEAMOUNT) as FRecAdvanceAmount,sum(FRecAmount) as FRecAmount,FID
from t_sal_OrderPlan where FControlSend='OUTSTOCK' group by FID) b 
on a.FID=b.FID where b.Frecadvanceamount=b.FRecAmount and a.FISOUTSTOCKBYRECAMOUNT='0' 
union all 
select c.FID from t_sal_orderPlan c where c.FControlSend<>'OUTSTOCK' 
and NOT EXISTS (SELECT 1 FROM t_sal_orderPlan P WHERE P.FCONTROLSEND='OUTSTOCK' AND P.FID=c.FID) ) TEMP where TEMP.FID=FID AND '1'='1'))  ";
        }
    }
}

/*
 * Supplies the query settings for pushing delivery notice entries to a sales outbound under rule
 * DeliveryNotice-OutStock, by overriding SourceQueryBase hooks with fixed form IDs, field names,
 * filters and a SQL fragment. The keys returned by GetExtraFieldKeys4CalcBaseUnitQty are the ones
 * CalcBaseUnitQty later indexes in each record to work out the quantity still to ship. The
 * QueryFilter list adds equality checks on status fields. GetAdditionalCustomerFilter adds a raw
 * SQL condition that ties each entry to the payment plan of its source sales order.
 */
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud
{
    /// <summary>
    /// 发货通知单 → 销售出库单(SAL_OUTSTOCK) 查询实现
    /// 根据金蝶标准转换规则DeliveryNotice-OutStock.rule配置生成
    /// </summary>
    public class SAL_DELIVERYNOTICE_SAL_OUTSTOCK : SourceQueryBase
    {
        /// <summary>
        /// 源单标识
        /// </summary>
        public override string SourceFormId => "SAL_DELIVERYNOTICE";

        /// <summary>
        /// 目标单标识
        /// </summary>
        public override string TargetFormId => "SAL_OUTSTOCK";

        /// <summary>
        /// 规则ID
        /// </summary>
        public override string RuleId => "DeliveryNotice-OutStock";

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
            // CalcBaseUnitQty reads both keys with record[...]. A key read there but missing from
            // the record throws KeyNotFoundException, so a rename has to be made in both places.
            return new List<string> {
            "FBaseUnitQty", // 基本单位数量
            "FBASEJOINOUTQTY" // 基本单位已出库数量
        };
        }

        /// <summary>
        /// 计算基本单位数量
        /// FBaseUnitQty - FBASEJOINOUTQTY
        /// </summary>
        protected override decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, Microsoft.Extensions.Logging.ILogger logger, Microsoft.Extensions.Caching.Memory.IMemoryCache memoryCache)
        {
            // Convert.ToDecimal turns a null value into 0, so an empty quantity counts as zero. A
            // key that is absent from the dictionary throws instead.
            var baseUnitQty = Convert.ToDecimal(record["FBaseUnitQty"]); // 基本单位数量
            var baseJoinOutQty = Convert.ToDecimal(record["FBASEJOINOUTQTY"]); // 基本单位已出库数量
            

            // The result is not clamped. 100 with 30 already out gives 70, and -5 with -2 gives
            // -3, so negative lines keep their sign.
            return baseUnitQty - baseJoinOutQty;
        }

        /// <summary>
        /// 获取额外的过滤条件
        /// </summary>
        protected override List<QueryFilter> GetAdditionalQueryFilters()
        {
            // Each filter is an equality test of one status field against a fixed one-letter code.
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
            // Keeps an entry only when its FID and FENTRYID appear in the union and
            // abs(FBaseUnitQty) > abs(FBASEJOINOUTQTY). For example, 10 against 4 stays and 10
            // against 10 drops. For entries linked to an approved order, the branches accept a
            // plan row with FControlSend OUTSTOCK and flag '1', or per-order sums of
            // FRECADVANCEAMOUNT and FRecAmount that are equal with flag '0'. They also accept
            // those sums equal per plan entry matched to the order entry, or an order with no
            // OUTSTOCK plan row. Entries whose ForderNo is null or blank are kept too. The
            // unqualified FID and the alias t1 must resolve in the enclosing query.
            return @" (Exists (
   select 1 from (
   select distinct dc.FId,dc.FENTRYID from t_sal_deliverynoticeentry dc left join T_SAL_DELIVERYNOTICEENTRY_LK dcLk on dc.FENTRYID=dcLk.FENTRYID
left join T_SAL_ORDERENTRY OE on dcLk.FSID=OE.FENTRYID left join t_sal_order o on OE.FID=o.FID left join t_sal_orderPlan p ON o.FID = p.FID
where o.FDOCUMENTSTATUS = 'C' and dcLk.FSTABLENAME='T_SAL_ORDERENTRY' and (p.FControlSend = 'OUTSTOCK' AND p.FISOUTSTOCKBYRECAMOUNT = '1') 
union all 
select distinct dc.FId,dc.FENTRYID from t_sal_deliverynoticeentry dc left join T_SAL_DELIVERYNOTICEENTRY_LK dcLk on dc.FENTRYID=dcLk.FENTRYID
left join T_SAL_ORDERENTRY OE on dcLk.FSID=OE.FENTRYID left join t_sal_order o on OE.FID=o.FID left join t_sal_orderPlan p ON o.FID = p.FID
INNER JOIN (SELECT sum(FRECADVANCEAMOUNT) frecadvanceamount, sum(FRecAmount) frecamount, FID 
FROM t_sal_OrderPlan WHERE FControlSend = 'OUTSTOCK' GROUP BY FID) b ON p.FID = b.FID 
where o.FDOCUMENTSTATUS = 'C' and dcLk.FSTABLENAME='T_SAL_ORDERENTRY' and (b.Frecadvanceamount = b.FRecAmount and p.FISOUTSTOCKBYRECAMOUNT = '0') 
union all 
select distinct dc.FId,dc.FENTRYID from t_sal_deliverynoticeentry dc left join T_SAL_DELIVERYNOTICEENTRY_LK dcLk on dc.FENTRYID=dcLk.FENTRYID
left join T_SAL_ORDERENTRY OE on dcLk.FSID=OE.FENTRYID left join t_sal_order o on OE.FID=o.FID left join t_sal_orderPlan p ON o.FID = p.FID
INNER JOIN (SELECT sum(FRECADVANCEAMOUNT) frecadvanceamount, sum(FRecAmount) frecamount, FID  ,FENTRYID
FROM t_sal_OrderPlan WHERE FControlSend = 'OUTSTOCK' GROUP BY FID ,FENTRYID) b ON p.FID = b.FID AND p.FENTRYID = b.FENTRYID 
where o.FDOCUMENTSTATUS = 'C' and dcLk.FSTABLENAME='T_SAL_ORDERENTRY' and (b.Frecadvanceamount = b.FRecAmount and p.FISOUTSTOCKBYRECAMOUNT = '0') AND (p.FORDERENTRYID>0 AND p.FORDERENTRYID=oe.FENTRYID) 
union ALL
select distinct dc.FId,dc.FENTRYID from t_sal_deliverynoticeentry dc left join T_SAL_DELIVERYNOTICEENTRY_LK dcLk on dc.FENTRYID=dcLk.FENTRYID
left join T_SAL_ORDERENTRY OE on dcLk.FSID=OE.FENTRYID left join t_sal_order o on OE.FID=o.FID left join t_sal_orderPlan p ON o.FID = p.FID
where o.FDOCUMENTSTATUS = 'C' and dcLk.FSTABLENAME='T_SAL_ORDERENTRY' and p.FControlSend != 'OUTSTOCK' and NOT EXISTS (SELECT 1 FROM t_sal_orderPlan OP WHERE OP.FCONTROLSEND='OUTSTOCK' AND OP.FID=p.FID)  
union all 
select distinct FID,FENTRYID from t_sal_deliverynoticeentry where ISNULL(ForderNo,' ')=' '  
   ) TEMP where TEMP.FID=FID and TEMP.FENTRYID=t1.FENTRYID and '1'='1')
)  AND (abs(FBaseUnitQty) > abs(FBASEJOINOUTQTY))        ";
        }
    }
}

/*
 * Holds one flat row of an outbound-notice handover report, combining the notice header, its entry
 * line, the related stock task and the outbound stock bill so the row can be exported with the
 * Magicodes exporter. The ExporterHeader attributes set each column's header text, and those with
 * IsIgnore set to true keep a property on the object but out of the exported sheet. The type has
 * no behaviour of its own: whatever query fills it decides the values, and the exporter only reads
 * them.
 */
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum;
using System;
using System.Threading.Tasks;

namespace Lanvirex.Application
{
    /// <summary>
    /// Properties with no prefix describe the notice and its entry, those prefixed Task describe
    /// the stock task, and those prefixed OutStock describe the outbound bill. Within each group,
    /// the Id and Name of a department, customer, supplier, material, unit, warehouse, area or
    /// location are hidden from export and only the Number (code) column is written. Area and
    /// location ids are nullable longs and most timestamps are nullable, so they may stay empty,
    /// while Date is a plain DateTime and holds DateTime.MinValue unless it is assigned.
    /// </summary>
    public  class ProjOutHandoverReportOutput
    {
        /// <summary>
        /// 出库通知单Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库通知单Id")]
        public long Id { get; set; }
        
        /// <summary>
        /// 拼接Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "拼接Id")]
        public string SplicingId { get; set; }
        
        /// <summary>
        /// 出库通知单明细Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库通知单明细Id")]
        public long EntryId { get; set; }
        
        /// <summary>
        /// 外部单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "外部单据编号")]
        public string StkEsBillNo { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单据类型")]
        public string BillType { get; set; }
        /// <summary>
        /// 源单号
        /// </summary>
        [ExporterHeader(DisplayName = "源单号")]
        public string WorkBillNo { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "部门Id")]
        public long DepartmentId { get; set; }
        
        /// <summary>
        /// 部门编码
        /// </summary>
        [ExporterHeader(DisplayName = "部门编码")]
        public string DepartmentNumber { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "部门名称")]
        public string DepartmentName { get; set; }

        /// <summary>
        /// 客户Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "客户Id")]
        public long CustomerId { get; set; }
        
        /// <summary>
        /// 客户编码
        /// </summary>
        [ExporterHeader(DisplayName = "客户编码")]
        public string CustomerNumber { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "客户名称")]
        public string CustomerName { get; set; }

        /// <summary>
        /// 供应商Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "供应商Id")]
        public long SupplierId { get; set; }
        
        /// <summary>
        /// 供应商编码
        /// </summary>
        [ExporterHeader(DisplayName = "供应商编码")]
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "供应商名称")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 采购单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "采购单据编号")]
        public string PurOrderBillNo { get; set; }

        /// <summary>
        /// 出库类型
        /// </summary>
        [ExporterHeader(DisplayName = "出库类型")]
        public string PBgkCombo { get; set; }

        /// <summary>
        /// 领料人
        /// </summary>
        [ExporterHeader(DisplayName = "领料人")]
        public string PBgkBase1Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ExporterHeader(DisplayName = "备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 配料人
        /// </summary>
        [ExporterHeader(DisplayName = "配料人")]
        public string IngredientUserName { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [ExporterHeader(DisplayName = "序号")]
        public int Seq { get; set; }

        /// <summary>
        /// 明细业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "明细业务状态")]
        public StkOutNoticeEntryStatus EntryStatus { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "物料Id")]
        public long MaterialId { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "物料名称")]
        public string MaterialName { get; set; }

        /// <summary>
        /// 成品物料Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "成品物料Id")]
        public long ProductMaterialId { get; set; }
        /// <summary>
        /// 成品物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料编码")]
        public string ProductMaterialNumber { get; set; }
        /// <summary>
        /// 成品物料名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "成品物料名称")]
        public string ProductMaterialName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 已提前出库数量
        /// </summary>
        [ExporterHeader(DisplayName = "已提前出库数量")]
        public decimal AheadOutQty { get; set; }

        /// <summary>
        /// 提前出库单号
        /// </summary>
        [ExporterHeader(DisplayName = "提前出库单号")]
        public string AheadWorkBillNo { get; set; }
         
        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单位Id")]
        public long UnitId { get; set; }
        
        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "单位名称")]
        public string UnitName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "创建时间")]
        public DateTime? CreateTime { get; set; }
        
        /// <summary>
        /// 创建人
        /// </summary>
        [ExporterHeader(DisplayName = "创建人")]
        public string CreateUserName { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [ExporterHeader(DisplayName = "修改时间")]
        public DateTime? UpdateTime { get; set; }
        
        /// <summary>
        /// 修改人
        /// </summary>
        [ExporterHeader(DisplayName = "修改人")]
        public string UpdateUserName { get; set; }

        /// <summary>
        /// 任务仓库Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务仓库Id")]
        public long TaskWarehouseId { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "仓库Id")]
        public long WarehouseId { get; set; }
  
        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "仓库名称")]
        public string WarehouseName { get; set; }


        /// <summary>
        /// 任务来源库区Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务来源库区Id")]
        public long? TaskSrcWhAreaId { get; set; }
        
        /// <summary>
        /// 任务来源库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库区编码")]
        public string TaskSrcWhAreaNumber { get; set; }
        /// <summary>
        /// 任务来源库区名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务来源库区名称")]
        public string TaskSrcWhAreaName { get; set; }

        /// <summary>
        /// 任务来源库位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务来源库位Id")]
        public long? TaskSrcWhLocId { get; set; }
        
        /// <summary>
        /// 任务来源库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库位编码")]
        public string TaskSrcWhLocNumber { get; set; }
        /// <summary>
        /// 任务来源库位名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务来源库位名称")]
        public string TaskSrcWhLocName { get; set; }

        /// <summary>
        /// 任务目标库区Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务目标库区Id")]
        public long? TaskDestWhAreaId { get; set; }
        
        /// <summary>
        /// 任务目标库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库区编码")]
        public string TaskDestWhAreaNumber { get; set; }
        /// <summary>
        /// 任务目标库区名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务目标库区名称")]
        public string TaskDestWhAreaName { get; set; }

        /// <summary>
        /// 任务目标库位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务目标库位Id")]
        public long? TaskDestWhLocId { get; set; }
        
        /// <summary>
        /// 任务目标库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库位编码")]
        public string TaskDestWhLocNumber { get; set; }
        /// <summary>
        /// 任务目标库位名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "任务目标库位名称")]
        public string TaskDestWhLocName { get; set; }

        /// <summary>
        /// 任务单号
        /// </summary>
        [ExporterHeader(DisplayName = "任务单号")]
        public string TaskBillNo { get; set; }

        /// <summary>
        /// 任务单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "任务单据日期")]
        public DateTime? TaskDate { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        [ExporterHeader(DisplayName = "任务类型")]
        public StkTaskType TaskType { get; set; }

        /// <summary>
        /// 业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "业务状态")]
        public StkTaskStatus TaskStatus { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单号")]
        public string TaskSrcBillNo { get; set; }

        /// <summary>
        /// 任务序号
        /// </summary>
        [ExporterHeader(DisplayName = "任务序号")]
        public int TaskSeq { get; set; }

        /// <summary>
        /// 来源单据分录序号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据分录序号")]
        public int TaskSrcBillEntrySeq { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string TaskBatchNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal TaskQty { get; set; }

        /// <summary>
        /// 已执行数量
        /// </summary>
        [ExporterHeader(DisplayName = "已执行数量")]
        public decimal TaskExecQty { get; set; }

        /// <summary>
        /// 剩余执行数量
        /// </summary>
        [ExporterHeader(DisplayName = "剩余执行数量")]
        public decimal TaskRemainExecQty { get; set; }

        /// <summary>
        /// 锁定数量
        /// </summary>
        [ExporterHeader(DisplayName = "锁定数量")]
        public decimal TaskLockQty { get; set; }

        /// <summary>
        /// 被释放锁定数量
        /// </summary>
        [ExporterHeader(DisplayName = "被释放锁定数量")]
        public decimal TaskReleaseLockQty { get; set; }

        /// <summary>
        /// 是否任意批号
        /// </summary>
        [ExporterHeader(DisplayName = "是否任意批号")]
        public bool TaskIsAllowBatchNoReplace { get; set; }

        /// <summary>
        /// 任务创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "任务创建时间")]
        public DateTime? TaskCreateTime { get; set; }

        /// <summary>
        /// 任务创建人
        /// </summary>
        [ExporterHeader(DisplayName = "任务创建人")]
        public string TaskCreateUserName { get; set; }

        /// <summary>
        /// 出库单拣货库区Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单拣货库区Id")]
        public long? OutStockSrcWhAreaId { get; set; }
        
        /// <summary>
        /// 出库单拣货库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "出库单拣货库区编码")]
        public string OutStockSrcWhAreaNumber { get; set; }
        /// <summary>
        /// 出库单拣货库区名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单拣货库区名称")]
        public string OutStockSrcWhAreaName { get; set; }

        /// <summary>
        /// 出库单拣货库位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单拣货库位Id")]
        public long? OutStockSrcWhLocId { get; set; }
        
        /// <summary>
        /// 出库单拣货库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "出库单拣货库位编码")]
        public string OutStockSrcWhLocNumber { get; set; }
        /// <summary>
        /// 出库单拣货库位名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单拣货库位名称")]
        public string OutStockSrcWhLocName { get; set; }

        /// <summary>
        /// 出库单发运库区Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单发运库区Id")]
        public long? OutStockDestWhAreaId { get; set; }
        
        /// <summary>
        /// 出库单发运库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "出库单发运库区编码")]
        public string OutStockDestWhAreaNumber { get; set; }
        /// <summary>
        /// 出库单发运库区名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单发运库区名称")]
        public string OutStockDestWhAreaName { get; set; }

        /// <summary>
        /// 出库单发运库位Id
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单发运库位Id")]
        public long? OutStockDestWhLocId { get; set; }
        
        /// <summary>
        /// 出库单发运库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "出库单发运库位编码")]
        public string OutStockDestWhLocNumber { get; set; }
        /// <summary>
        /// 出库单发运库位名称
        /// </summary>
        [ExporterHeader(IsIgnore = true, DisplayName = "出库单发运库位名称")]
        public string OutStockDestWhLocName { get; set; }

        /// <summary>
        /// 出库单单号
        /// </summary>
        [ExporterHeader(DisplayName = "出库单单号")]
        public string OutStockBillNo { get; set; }

        /// <summary>
        /// 出库单单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "出库单单据日期")]
        public DateTime? OutStockDate { get; set; }

        /// <summary>
        /// 出库单类型
        /// </summary>
        [ExporterHeader(DisplayName = "出库单类型")]
        public string OutStockType { get; set; }

        /// <summary>
        /// 出库单外部单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "出库单外部单据编号")]
        public string OutStockEsBillNo { get; set; }

        /// <summary>
        /// 出库单序号
        /// </summary>
        [ExporterHeader(DisplayName = "出库单序号")]
        public int OutStockSeq { get; set; }

        /// <summary>
        /// 出库单批号
        /// </summary>
        [ExporterHeader(DisplayName = "出库单批号")]
        public string OutStockBatchNo { get; set; }

        /// <summary>
        /// 出库单数量
        /// </summary>
        [ExporterHeader(DisplayName = "出库单数量")]
        public decimal OutStockQty { get; set; }

        /// <summary>
        /// 出库单创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "出库单创建时间")]
        public DateTime? OutStockCreateTime { get; set; }

        /// <summary>
        /// 出库单创建人
        /// </summary>
        [ExporterHeader(DisplayName = "出库单创建人")]
        public string OutStockCreateUserName { get; set; }

        /// <summary>
        /// 出库单来源单号
        /// </summary>
        [ExporterHeader(DisplayName = "出库单来源单号")]
        public string OutStockSrcBillNo { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string WorkGroup { get; set; }
         
        /// <summary>
        /// 单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "单据日期")]
        public DateTime Date { get; set; }
    }
}

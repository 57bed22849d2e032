using Magicodes.ExporterAndImporter.Core;
using System;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 交接报表输出参数
    /// </summary>
    public class ProjHandoverReportOutput
    {
        /// <summary>
        /// 出库通知单Id
        /// </summary>
        [ExporterHeader(DisplayName = "出库通知单Id",IsIgnore = true)]
        public long Id { get; set; }
        
                /// <summary>
                /// 拼接列Id
                /// </summary>
                [ExporterHeader(DisplayName = "拼接Id",IsIgnore = true)]
                public string SplicingId { get; set; }

        /// <summary>
        /// 出库通知单明细Id
        /// </summary>
        [ExporterHeader(DisplayName = "出库通知单明细Id",IsIgnore = true)]
        public long EntryId { get; set; }

        /// <summary>
        /// 外部单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "外部单据编号")]
        public string StkEsBillNo { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "单据类型",IsIgnore = true)]
        public string BillType { get; set; }

        /// <summary>
        /// 工作单号
        /// </summary>
        [ExporterHeader(DisplayName = "源单号")]
        public string WorkBillNo { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        [ExporterHeader(DisplayName = "部门Id",IsIgnore = true)]
        public long DepartmentId { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        [ExporterHeader(DisplayName = "部门编码")]
        public string DepartmentNumber { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [ExporterHeader(DisplayName = "部门名称", IsIgnore = true)]
        public string DepartmentName { get; set; }

        /// <summary>
        /// 客户Id
        /// </summary>
        [ExporterHeader(DisplayName = "客户Id",IsIgnore = true)]
        public long CustomerId { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        [ExporterHeader(DisplayName = "客户编码")]
        public string CustomerNumber { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        [ExporterHeader(DisplayName = "客户名称",IsIgnore = true)]
        public string CustomerName { get; set; }

        /// <summary>
        /// 供应商Id
        /// </summary>
        [ExporterHeader(DisplayName = "供应商Id",IsIgnore = true)]
        public long SupplierId { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [ExporterHeader(DisplayName = "供应商编码")]
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [ExporterHeader(DisplayName = "供应商名称",IsIgnore = true)]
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
        /// 序号
        /// </summary>
        [ExporterHeader(DisplayName = "序号")]
        public int Seq { get; set; }

        /// <summary>
        /// 出库通知单明细业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "明细业务状态")]
        public Core.Enum.StkOutNoticeEntryStatus EntryStatus { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "物料Id",IsIgnore = true)]
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称",IsIgnore = true)]
        public string MaterialName { get; set; }

        /// <summary>
        /// 成品物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料Id",IsIgnore = true)]
        
        public long ProductMaterialId { get; set; }

        /// <summary>
        /// 成品物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料编码")]
        public string ProductMaterialNumber { get; set; }   

        /// <summary>
        /// 成品物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料名称",IsIgnore = true)]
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
        /// 已提前出库工作单号
        /// </summary>
        [ExporterHeader(DisplayName = "提前出库单号")]
        public string AheadWorkBillNo { get; set; }

        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(DisplayName = "单位Id",IsIgnore = true)]
        public long UnitId { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称",IsIgnore = true)]
        public string UnitName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "创建时间")]
        public DateTime? CreateTime { get; set; }
        
        /// <summary>
        /// 创建人名称
        /// </summary>
        [ExporterHeader(DisplayName = "创建人")]
        public string CreateUserName { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [ExporterHeader(DisplayName = "修改时间")]
        public DateTime? UpdateTime { get; set; }
        
        /// <summary>
        /// 修改人名称
        /// </summary>
        [ExporterHeader(DisplayName = "修改人")]
        public string UpdateUserName { get; set; }

        /// <summary>
        /// 任务仓库Id
        /// </summary>
        [ExporterHeader(DisplayName = "任务仓库Id",IsIgnore = true)]
        public long TaskWarehouseId { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [ExporterHeader(DisplayName = "仓库Id",IsIgnore = true)]
        public long WarehouseId { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(DisplayName = "仓库名称",IsIgnore = true)]
        public string WarehouseName { get; set; }

        /// <summary>
        /// 任务来源库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库区Id",IsIgnore = true)]
        public long? TaskSrcWhAreaId { get; set; }

        /// <summary>
        /// 任务来源库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库区编码")]
        public string TaskSrcWhAreaNumber { get; set; }

        /// <summary>
        /// 任务来源库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库区名称",IsIgnore = true)]
        public string TaskSrcWhAreaName { get; set; }

        /// <summary>
        /// 任务来源库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库位Id",IsIgnore = true)]
        public long? TaskSrcWhLocId { get; set; }

        /// <summary>
        /// 任务来源库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库位编码")]
        public string TaskSrcWhLocNumber { get; set; }

        /// <summary>
        /// 任务来源库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "任务来源库位名称",IsIgnore = true)]
        public string TaskSrcWhLocName { get; set; }

        /// <summary>
        /// 任务目标库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库区Id",IsIgnore = true)]
        public long? TaskDestWhAreaId { get; set; }

        /// <summary>
        /// 任务目标库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库区编码")]
        public string TaskDestWhAreaNumber { get; set; }

        /// <summary>
        /// 任务目标库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库区名称",IsIgnore = true)]
        public string TaskDestWhAreaName { get; set; }

        /// <summary>
        /// 任务目标库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库位Id",IsIgnore = true)]
        public long? TaskDestWhLocId { get; set; }

        /// <summary>
        /// 任务目标库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库位编码")]
        public string TaskDestWhLocNumber { get; set; }

        /// <summary>
        /// 任务目标库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "任务目标库位名称",IsIgnore = true)]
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
        public Core.Enum.StkTaskType TaskType { get; set; }

        /// <summary>
        /// 任务单据业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "业务状态")]
        public Core.Enum.StkTaskStatus TaskStatus { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单号")]
        public string TaskSrcBillNo { get; set; }

        /// <summary>
        /// 序号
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
        /// 是否允许取任意批号替代
        /// </summary>
        [ExporterHeader(DisplayName = "是否任意批号")]
        public bool TaskIsAllowBatchNoReplace { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "任务创建时间")]
        public DateTime? TaskCreateTime { get; set; }

        /// <summary>
        /// 任务创建人名称
        /// </summary>
        [ExporterHeader(DisplayName = "任务创建人")]
        public string TaskCreateUserName { get; set; }

        /// <summary>
        /// 任务单据明细业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "任务明细状态")]
        public Core.Enum.StkTaskEntryStatus TaskEntryStatus { get; set; }

        /// <summary>
        /// 调拨来源库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源库区Id",IsIgnore = true)]
        public long? TransferSrcWhAreaId { get; set; }

        /// <summary>
        /// 调拨来源库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源库区编码")]
        public string TransferSrcWhAreaNumber { get; set; }

        /// <summary>
        /// 调拨来源库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源库区名称",IsIgnore = true)]
        public string TransferSrcWhAreaName { get; set; }
        /// <summary>
        /// 调拨来源库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源库位Id",IsIgnore = true)]
        public long? TransferSrcWhLocId { get; set; }
        /// <summary>
        /// 调拨来源库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源库位编码")]
        public string TransferSrcWhLocNumber { get; set; }
        
        /// <summary>
        /// 调拨来源库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源库位名称",IsIgnore = true)]
        public string TransferSrcWhLocName { get; set; }

        /// <summary>
        /// 调拨目标库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "调拨目标库区Id",IsIgnore = true)]
        public long? TransferDestWhAreaId { get; set; }

        /// <summary>
        /// 调拨目标库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "调拨目标库区编码")]
        public string TransferDestWhAreaNumber { get; set; }

        /// <summary>
        /// 调拨目标库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "调拨目标库区名称",IsIgnore = true)]
        public string TransferDestWhAreaName { get; set; }
        /// <summary>
        /// 调拨目标库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "调拨目标库位Id",IsIgnore = true)]
        public long? TransferDestWhLocId { get; set; }

        /// <summary>
        /// 调拨目标库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "调拨目标库位编码")]
        public string TransferDestWhLocNumber { get; set; }

        /// <summary>
        /// 调拨目标库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "调拨目标库位名称",IsIgnore = true)]
        public string TransferDestWhLocName { get; set; }

        /// <summary>
        /// 调拨单号
        /// </summary>
        [ExporterHeader(DisplayName = "调拨单号")]
        public string TransferBillNo { get; set; }

        /// <summary>
        /// 调拨单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "调拨单据日期")]
        public DateTime? TransferDate { get; set; }

        /// <summary>
        /// 调拨类型
        /// </summary>
        [ExporterHeader(DisplayName = "调拨类型")]
        public string TransferType { get; set; }

        /// <summary>
        /// 外部单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "调拨外部单据编号")]
        public string TransferEsBillNo { get; set; }

        /// <summary>
        /// 单据分录序号
        /// </summary>
        [ExporterHeader(DisplayName = "调拨序号")]
        public int TransferSeq { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "调拨批号")]
        public string TransferBatchNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "调拨数量")]
        public decimal TransferQty { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "调拨创建时间")]
        public DateTime? TransferCreateTime { get; set; }

        /// <summary>
        /// 调拨单据创建人名称
        /// </summary>
        [ExporterHeader(DisplayName = "调拨创建人")]
        public string TransferCreateUserName { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        [ExporterHeader(DisplayName = "调拨来源单号")]
        public string TransferSrcBillNo { get; set; }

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
        /// <summary>
        /// 收货地址
        /// </summary>
        [ExporterHeader(DisplayName = "收货地址")]
        public string ReceiveAddress { get; set; }
        
        /// <summary>
        /// 是否打印
        /// </summary>
        [ExporterHeader(DisplayName = "是否打印")]
        public bool? IsPrinted { get; set; }

        /// <summary>
        /// 订单数量
        /// </summary>
        [ExporterHeader(DisplayName = "订单数量")]
        public decimal? OrderQty { get; set; }
    }
}

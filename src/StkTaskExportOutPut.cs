/*
 * Defines one flat row for exporting stock tasks to a spreadsheet with the Magicodes exporter.
 * Each ExporterHeader attribute gives the display title of that member's column. Bill-level fields
 * such as number, date, task type, status, warehouse, source bill, work bill and work group sit
 * beside entry-level fields such as material, batch, dates, quantities, source and target
 * locations and containers, unit, owner and lock figures. Each row can therefore describe one
 * entry together with its bill. The class holds no logic, and every value comes from the code that
 * fills the export list.
 */
using Magicodes.ExporterAndImporter.Core;
using Magicodes.IE.Core;
using Lanvirex.Core.Enum;
using System;


namespace Lanvirex.Application
{
    /// <summary>
    /// Only DocumentStatus, ProduceDate, ExpiryDate, ManualCloseTime and SrcBillEntryQty are
    /// nullable, so only those can be left empty. The non-nullable decimals, int, bools and Date
    /// always carry a value and default to 0, false or DateTime.MinValue when unset, so a zero
    /// cannot be told apart from a missing value. Qty, ExecQty and RemainExecQty are independent
    /// settable properties. Nothing here computes one from the others, so the export shows whatever
    /// the builder assigns.
    /// </summary>
    public class StkTaskExportOutPut
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "单据编号")]
        public string BillNo { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        [ExporterHeader(DisplayName = "单据状态")]
        public DocumentStatus? DocumentStatus { get; set; }
        /// <summary>
        /// 明细业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "明细业务状态")]
        public StkTaskEntryStatus EntryStatus { get; set; }


        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string BatchNo { get; set; }


        /// <summary>
        /// 生产日期
        /// </summary>
        [ExporterHeader(DisplayName = "生产日期")]
        public DateTime? ProduceDate { get; set; }


        /// <summary>
        /// 有效期至
        /// </summary>
        [ExporterHeader(DisplayName = "有效期至")]
        public DateTime? ExpiryDate { get; set; }


        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal Qty { get; set; }


        /// <summary>
        /// 已执行数量
        /// </summary>
        [ExporterHeader(DisplayName = "已执行数量")]
        public decimal ExecQty { get; set; }


        /// <summary>
        /// 剩余执行数量
        /// </summary>
        [ExporterHeader(DisplayName = "剩余执行数量")]
        public decimal RemainExecQty { get; set; }


        /// <summary>
        /// 毛重
        /// </summary>
        [ExporterHeader(DisplayName = "毛重")]
        public decimal GrossWeight { get; set; }


        /// <summary>
        /// 包装体积
        /// </summary>
        [ExporterHeader(DisplayName = "包装体积")]
        public decimal PackingVolume { get; set; }


        /// <summary>
        /// 箱数
        /// </summary>
        [ExporterHeader(DisplayName = "箱数")]
        public decimal PackingQty { get; set; }


        /// <summary>
        /// 来源单据分录序号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据分录序号")]
        public int SrcBillEntrySeq { get; set; }


        /// <summary>
        /// 是否允许更换库位
        /// </summary>
        [ExporterHeader(DisplayName = "是否允许更换库位")]
        public bool IsAllowLocReplace { get; set; }


        /// <summary>
        /// 是否允许更换批号
        /// </summary>
        [ExporterHeader(DisplayName = "是否允许更换批号")]
        public bool IsAllowBatchNoReplace { get; set; }


        /// <summary>
        /// 手动关闭时间
        /// </summary>
        [ExporterHeader(DisplayName = "手动关闭时间")]
        public DateTime? ManualCloseTime { get; set; }


        /// <summary>
        /// 手动关闭操作人姓名
        /// </summary>
        [ExporterHeader(DisplayName = "手动关闭操作人姓名")]
        public string ManualCloseUserName { get; set; }


        /// <summary>
        /// 明细备注
        /// </summary>
        [ExporterHeader(DisplayName = "明细备注")]
        public string EntryMemo { get; set; }


        /// <summary>
        /// 使用的分配规则编码
        /// </summary>
        [ExporterHeader(DisplayName = "使用的分配规则编码")]
        public string UsedRuleNumber { get; set; }


        /// <summary>
        /// 使用的分配规则名称
        /// </summary>
        [ExporterHeader(DisplayName = "使用的分配规则名称")]
        public string UsedRuleName { get; set; }


        /// <summary>
        /// 锁定数量
        /// </summary>
        [ExporterHeader(DisplayName = "锁定数量")]
        public decimal LockQty { get; set; }


        /// <summary>
        /// 被释放锁定数量
        /// </summary>
        [ExporterHeader(DisplayName = "被释放锁定数量")]
        public decimal ReleaseLockQty { get; set; }


        /// <summary>
        /// 来源单据分录数量
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据分录数量")]
        public Decimal? SrcBillEntryQty { get; set; }


        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称")]
        public string MaterialName { get; set; }


        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 来源库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "来源库区编码")]
        public string SrcWhAreaNumber { get; set; }

        /// <summary>
        /// 来源库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "来源库位编码")]
        public string SrcWhLocNumber { get; set; }

        /// <summary>
        /// 来源库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "来源库位名称")]
        public string SrcWhLocName { get; set; }

        /// <summary>
        /// 来源库容器编码
        /// </summary>
        [ExporterHeader(DisplayName = "来源库容器编码")]
        public string SrcContainerNumber { get; set; }


        /// <summary>
        /// 目标库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "目标库区编码")]
        public string DestWhAreaNumber { get; set; }


        /// <summary>
        /// 目标库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "目标库位编码")]
        public string DestWhLocNumber { get; set; }

        /// <summary>
        /// 目标库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "目标库位名称")]
        public string DestWhLocName { get; set; }

        /// <summary>
        /// 目标容器编码
        /// </summary>
        [ExporterHeader(DisplayName = "目标容器编码")]
        public string DestContainerNumber { get; set; }


        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }


        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称")]
        public string UnitName { get; set; }


        /// <summary>
        /// 货主编码
        /// </summary>
        [ExporterHeader(DisplayName = "货主编码")]
        public string OwnerNumber { get; set; }


        /// <summary>
        /// 货主名称
        /// </summary>
        [ExporterHeader(DisplayName = "货主名称")]
        public string OwnerName { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "单据日期")]
        public DateTime Date { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        [ExporterHeader(DisplayName = "任务类型")]
        public StkTaskType TaskType { get; set; }

        /// <summary>
        /// 业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "业务状态")]
        public StkTaskStatus Status { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据类型")]
        public string SrcBillType { get; set; }

        /// <summary>
        /// 来源单据标识
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据标识")]
        public string SrcBillKey { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据编号")]
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(DisplayName = "仓库名称")]
        public string WarehouseName { get; set; }


        /// <summary>
        /// 工单号
        /// </summary>
        [ExporterHeader(DisplayName = "工单号")]
        public string WorkBillNo { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string WorkGroup { get; set; }


        /// <summary>
        /// 配料人
        /// </summary>
        [ExporterHeader(DisplayName = "配料人")]
        public string IngredientUserName { get; set; }


    }
}

using Lanvirex.Core.Enum;
using System;

namespace Lanvirex.Application
{
    /// <summary>
    /// 库存变化对象
    /// </summary>
    public class StkInvChange
    {
        /// <summary>
        /// 库存日志单据类型
        /// </summary>
        public StkInvLogType? InvLogType { get; set; }
        /// <summary>
        /// 锁定库存日志单据类型
        /// </summary>
        public StkInvLockLogType? InvLockLogType { get; set; }
        /// <summary>
        /// 预入库日志单据类型
        /// </summary>
        public StkInvPreInLogType? InvPreInLogType { get; set; }
        /// <summary>
        /// 冻结库存日志单据类型
        /// </summary>
        public StkInvFreezeLogType? InvFreezeLogType { get; set; }
        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime? ProduceDate { get; set; }
        /// <summary>
        /// 到期日期
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        /// <summary>
        /// 物理库存变更量（相差量，单位是BASE单位）
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 锁定库存变更量（相差量，单位是BASE单位）
        /// </summary>
        public decimal LockQty { get; set; }
        /// <summary>
        /// 预入库存变更量（相差量，单位是BASE单位）
        /// </summary>
        public decimal PreInQty { get; set; }
        /// <summary>
        /// 冻结库存变更量（相差量，单位是BASE单位）
        /// </summary>
        public decimal FreezeQty { get; set; }
        /// <summary>
        /// 货主Id
        /// </summary>
        public long OwnerId { get; set; }
        /// <summary>
        /// 辅助属性Id
        /// </summary>
        public long? AuxPropValueId { get; set; }
        /// <summary>
        /// 下游仓储物理位Id
        /// </summary>
        public long WhLocId { get; set; }
        /// <summary>
        /// 容器Id
        /// </summary>
        public long? ContainerId { get; set; }
        /// <summary>
        /// 基本单位Id
        /// </summary>
        public long UnitId { get; set; }
        /// <summary>
        /// 源仓储物理位Id
        /// </summary>
        public long? SourceWhLocId { get; set; }
        /// <summary>
        /// 单据识别号
        /// </summary>
        public string RelBillKey { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string RelBillNo { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string RelBillType { get; set; }
        /// <summary>
        /// 业务单单据行Seq
        /// </summary>
        public int? RelSeq { get; set; }
        /// <summary>
        /// 业务单单据Id
        /// </summary>
        public long? RelBillId { get; set; }
        /// <summary>
        /// 业务单单据行Id
        /// </summary>
        public long? RelBillEntryId { get; set; }
        /// <summary>
        /// 业务单据关联前置单据NO
        /// </summary>
        public string RelSourceBillNo { get; set; }
        /// <summary>
        ///  关联过账表
        /// </summary>
        public long? InventoryId { get; set; }
        /// <summary>
        ///  关联标签Id
        /// </summary>
        public long? RelTaskId { get; set; }
    }
}

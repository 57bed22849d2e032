using System;
using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// Paging input for lock log queries, with paging fields inherited from BasePageInput and every
    /// filter nullable so a caller can send any subset of them. Unlike StkInventoryLogInput, it has
    /// no creation date range and no SourceWhLocNumber, so lock logs cannot be narrowed by date or
    /// by the source location of a split. Its type filter uses StkInvLockLogType, which is a
    /// separate enum from the ones used by the stock movement and pre-allocation inputs. The three
    /// inputs each declare the shared item, batch, owner, warehouse, area, location, container and
    /// document fields separately rather than through a common base, so a field added to one of
    /// them does not appear in the others.
    /// </summary>
    public class StkInventoryLockLogInput : BasePageInput
    {
        /// <summary>
        /// 锁定类型
        /// </summary>
        public StkInvLockLogType? InvLockLogType { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string? BatchNo { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        public string? OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        public string? OwnerName { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string? WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string? WarehouseName { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        public string? WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        public string? WhAreaName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string? WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        public string? WhLocName { get; set; }

        /// <summary>
        /// 容器编码
        /// </summary>
        public string? ContainerNumber { get; set; }

        /// <summary>
        /// 关联单据编码
        /// </summary>
        public string? RelBillNo { get; set; }

        /// <summary>
        /// 源单编码
        /// </summary>
        public string? RelSourceBillNo { get; set; }
    }

    /// <summary>
    /// 即时库存日志查询参数
    /// </summary>
    public class StkInventoryLogInput : BasePageInput
    {
        /// <summary>
        /// 库存事务处理类型
        /// </summary>
        public StkInvLogType? InvLogType { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateTimeBegin { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateTimeEnd { get; set; }


        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string? BatchNo { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        public string? OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        public string? OwnerName { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string? WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string? WarehouseName { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        public string? WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        public string? WhAreaName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string? WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        public string? WhLocName { get; set; }

        /// <summary>
        /// 容器编码
        /// </summary>
        public string? ContainerNumber { get; set; }

        /// <summary>
        /// 关联单据编码
        /// </summary>
        public string? RelBillNo { get; set; }

        /// <summary>
        /// 源单编码
        /// </summary>
        public string? RelSourceBillNo { get; set; }

        /// <summary>
        /// 被拆源库位编码
        /// </summary>
        public string? SourceWhLocNumber { get; set; }
    }


    /// <summary>
    /// 预占日志查询参数
    /// </summary>
    public class StkInventoryPreInLogInput : BasePageInput
    {
        /// <summary>
        /// 类型
        /// </summary>
        public StkInvPreInLogType? InvPreInLogType { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string? BatchNo { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        public string? OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        public string? OwnerName { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string? WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string? WarehouseName { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        public string? WhAreaNumber { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        public string? WhAreaName { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        public string? WhLocNumber { get; set; }

        /// <summary>
        /// 库位名称
        /// </summary>
        public string? WhLocName { get; set; }

        /// <summary>
        /// 容器编码
        /// </summary>
        public string? ContainerNumber { get; set; }

        /// <summary>
        /// 关联单据编码
        /// </summary>
        public string? RelBillNo { get; set; }

        /// <summary>
        /// 源单编码
        /// </summary>
        public string? RelSourceBillNo { get; set; }
    }
}

using Admin.NET.Core;
using Admin.NET.Core.Service;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Proj.ProjInventoryComparisonReport.Dto
{
    /// <summary>
    /// 即时库存导入KIS调整单
    /// </summary>
    public class CreateStkAdjustmentInput
    {
        /// <summary>
        /// 数据
        /// </summary>
        public List<CreateStkAdjustmentInputDetail> List { get; set; }
    }

    /// <summary>
    /// One row of a KIS stock adjustment. Qty is the signed difference to post for this warehouse,
    /// area, location, material and batch; WhLocNo is carried alongside WhLocId.
    /// </summary>
    public class CreateStkAdjustmentInputDetail
    {
        /// <summary>
        /// 盘点单号
        /// </summary>
        public string EsBillNo { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        public long WarehouseId { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 仓区Id
        /// </summary>
        public long WhAreaId { get; set; }

        /// <summary>
        /// 差异数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位Id
        /// </summary>
        public long UnitId { get; set; }

        /// <summary>
        /// 货主
        /// </summary>
        public long OwnerId { get; set; }

        /// <summary>
        /// 仓位Id
        /// </summary>
        public long WhLocId { get; set; }

        /// <summary>
        /// 仓位编号
        /// </summary>
        public string WhLocNo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime? ProduceDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
    }

    /// <summary>
    /// Paging filter for comparing real-time stock with the KIS stock list. MaterialNumberList and
    /// WhAreaNumberList hold several codes at once, and AccordingTo names which of material code,
    /// material name, warehouse code or area code the search uses.
    /// </summary>
    public class ProjInventoryComparisonInput : BasePageInput
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WarehouseName { get; set; }
        /// <summary>
        /// 仓区编码
        /// </summary>
        public string WhAreaNumber { get; set; }
        /// <summary>
        /// 仓区名称
        /// </summary>
        public string WhAreaName { get; set; }
        /// <summary>
        /// 根据【物料编码/物料名称/仓库编码/仓区编码】
        /// </summary>
        public string AccordingTo { get; set; }
        /// <summary>
        /// 物料编码List
        /// </summary>
        public List<string> MaterialNumberList { get; set; }
        /// <summary>
        /// 仓区编码List
        /// </summary>
        public List<string> WhAreaNumberList { get; set; }
    }

    /// <summary>
    /// One real-time stock row with its KIS counterpart. K3InvQty is the available quantity taken
    /// from the KIS stock list; Difference compares it with Qty, and both stay null when there is
    /// no KIS figure.
    /// </summary>
    public class ProjInventoryComparisonOutput
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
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
        /// 失效日期
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        /// <summary>
        /// 货主编码
        /// </summary>
        public string OwnerNumber { get; set; }
        /// <summary>
        /// 货主名称
        /// </summary>
        public string OwnerName { get; set; }
        /// <summary>
        /// 货主编码Id
        /// </summary>
        public long OwnerId { get; set; }
        /// <summary>
        /// 仓位Id
        /// </summary>
        public string WhLocEsId { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public long WarehouseId { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WarehouseName { get; set; }
        /// <summary>
        /// 仓区编码
        /// </summary>
        public string WhAreaNumber { get; set; }
        /// <summary>
        /// 仓区名称
        /// </summary>
        public string WhAreaName { get; set; }
        /// <summary>
        /// 仓区Id
        /// </summary>
        public long WhAreaId { get; set; }
        /// <summary>
        /// 仓位编码
        /// </summary>
        public string WhLocNumber { get; set; }
        /// <summary>
        /// 仓位名称
        /// </summary>
        public string WhLocName { get; set; }
        /// <summary>
        /// 仓位编码Number
        /// </summary>
        public string WhLocEsNumber { get; set; }
        /// <summary>
        /// 仓位ID
        /// </summary>
        public long WhLocId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 锁定数量
        /// </summary>
        public decimal? LockQty { get; set; }
        /// <summary>
        /// 可用数量
        /// </summary>
        public decimal? AvailableQty { get; set; }
        /// <summary>
        /// 在途数量
        /// </summary>
        public decimal? PreInQty { get; set; }
        /// <summary>
        /// 单位编码Id
        /// </summary>
        public long UnitId { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        public string UnitNumber { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }
        /// <summary>
        /// 容器编码
        /// </summary>
        public string ContainerNumber { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string Specification { get; set; }
        /// <summary>
        /// KIS库存单上的可用数量
        /// </summary>
        public decimal? K3InvQty { get; set; }
        /// <summary>
        /// 差额
        /// </summary>
        public decimal? Difference { get; set; }
    }

    /// <summary>
    /// Raw KIS stock row as read before it is mapped to ProjInventoryComparisonOutput. Warehouse,
    /// location, unit and owner come as codes rather than local ids, and BaseQty is the available
    /// quantity in base units.
    /// </summary>
    public class ProjInventoryComparisonTemp
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        public string MaterialIdNumber { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string LotText { get; set; }
        /// <summary>
        /// 组织Number
        /// </summary>
        public string StockOrgIdNumber { get; set; }
        /// <summary>
        /// 组织名称
        /// </summary>
        public string StockOrgIdName { get; set; }
        /// <summary>
        /// 可用数量
        /// </summary>
        public decimal BaseQty { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string StockId { get; set; }
        /// <summary>
        /// 仓位Id
        /// </summary>
        public string StockLocId { get; set; }
        /// <summary>
        /// 仓位编码
        /// </summary>
        public string StockLocIdNumber { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string StockIdNumber { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string StockIdName { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialIdName { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        public string BaseUnitIdNumber { get; set; }
        /// <summary>
        /// 货主
        /// </summary>
        public string OwnerIdNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public DateTime? ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
    }
}

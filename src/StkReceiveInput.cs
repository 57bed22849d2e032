using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;
/// <summary>
/// 收货入库单查询条件
/// </summary>
public class StkReceiveInput : BasePageInput
{

    /// <summary>
    /// 单据号
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 单据状态
    /// </summary>
    public DocumentStatus? DocumentStatus { get; set; }

    /// <summary>
    /// 收货入库单状态 
    /// </summary> 
    public StkReceiveStatus? Status { get; set; }

    /// <summary>
    /// 单据日期Begin
    /// </summary>
    public DateTime? DateBegin { get; set; }

    /// <summary>
    /// 单据日期End
    /// </summary>
    public DateTime? DateEnd { get; set; }

    /// <summary>
    /// 业务类型 
    /// </summary> 
    public string BillType { get; set; }

    /// <summary>
    /// 仓库
    /// </summary>
    public string WarehouseNumber { get; set; }
    /// <summary>
    /// Name filter that sits beside WarehouseNumber; each Number and Name pair in this class can be
    /// set on its own.
    /// </summary>
    public string WarehouseName { get; set; }

    /// <summary>
    /// 部门 
    /// </summary>
    public string DepartmentNumber { get; set; }
    public string DepartmentName { get; set; }

    /// <summary>
    /// 供应商
    /// </summary>
    public string SupplierNumber { get; set; }
    public string SupplierName { get; set; }

    /// <summary>
    /// 客户 
    /// </summary>
    public string CustomerNumber { get; set; }
    public string CustomerName { get; set; }

    /// <summary>
    /// ERP单据号
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 库位
    /// </summary>
    public string WhAreaNumber { get; set; }
    /// <summary>
    /// WhAreaNumber and WhAreaName filter the area, while WhLocNumber filters the put-away
    /// location, which is a separate field.
    /// </summary>
    public string WhAreaName { get; set; }

    /// <summary>
    /// 容器/托盘
    /// </summary>
    public string ContainerNumber { get; set; }

    /// <summary>
    /// 货主 
    /// </summary>
    public string OwnerNumber { get; set; }
    public string OwnerName { get; set; }

    /// <summary>
    /// 源单编号
    /// </summary>
    public string SrcBillNo { get; set; }

    /// <summary>
    /// 备货单单据号
    /// </summary>
    public string NoticeBillNo { get; set; }

    /// <summary>
    /// 备货单ERP单据号
    /// </summary>
    public string NoticeEsBillNo { get; set; }

    /// <summary>
    /// 推送标志
    /// </summary>
    public PushFlag? PushFlag { get; set; }

    /// <summary>
    /// 上架库位code
    /// </summary>
    public string WhLocNumber { get; set; }

    /// <summary>
    /// 是否打印标签(0:未打印,1:已打印)
    /// </summary>
    public PrintStatus? IsPrint { get; set; }
    /// <summary>
    /// 供应商料号
    /// </summary>
    public string SupplierPartNumber { get; set; }
}

using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 生产订单派工单列表信息
/// </summary>
public class PrdOperReportDeskDispatchInfo
{
    /// <summary>
    /// 派工单ID
    /// </summary>
    public long DispatchId { get; set; }

    /// <summary>
    /// 派工单号
    /// </summary>
    public string DispatchBillNo { get; set; }

    /// <summary>
    /// 生产订单分录ID
    /// </summary>
    public long MiEntryId { get; set; }

    /// <summary>
    /// 生产订单ID
    /// </summary>
    public long MiId { get; set; }

    /// <summary>
    /// 生产订单号
    /// </summary>
    public string MiBillNo { get; set; }

    /// <summary>
    /// 领料单号
    /// </summary>
    public string MiEsBillNo { get; set; }

    /// <summary>
    /// 派工员工
    /// </summary>
    public BdEmployee OperEmp { get; set; }

    /// <summary>
    /// 生产线体
    /// </summary>
    public EngEquipment Equipment { get; set; }

    /// <summary>
    /// 工序开工时间
    /// </summary>
    public DateTime? StartTime { get; set; }

    /// <summary>
    /// 派工状态
    /// </summary>
    public PrdDispatchStatus DispatchStatus { get; set; }

    /// <summary>
    /// 工序合格数
    /// </summary>
    public decimal QualifiedQty { get; set; }

    /// <summary>
    /// 工序不合格数
    /// </summary>
    public decimal UnQualifiedQty { get; set; }

    /// <summary>
    /// 工序待检数
    /// </summary>
    public decimal OperQty { get; set; }

    /// <summary>
    /// 派工数
    /// </summary>
    public decimal DispatchQty { get; set; }
    /// <summary>
    /// 完工数
    /// </summary>
    public decimal FinishQty { get; set; }

    /// <summary>
    /// 可派工数
    /// </summary>
    public decimal CanExecQty { get; set; }

    /// <summary>
    /// 报工不良原因
    /// </summary>
    public List<QmDefectReason> DefectReasons { get; set; }
    /// <summary>
    /// 设备工时
    /// </summary>
    public decimal EquipmentTime { get; set; }

    /// <summary>
    /// 是否报工工序
    /// </summary>
    public bool IsLastReport { get; set; }
    /// <summary>
    /// 是否释放线体
    /// </summary>
    public bool IsReleaseEquipment { get; set; }

    /// <summary>
    /// Order number shown on each dispatch row. The dispatch list query input has a filter field
    /// with the same name.
    /// </summary>
    public string OrderBillNo { get; set; }


    /// <summary>
    /// ID of the material made by this dispatch. The material number, name and specification fields
    /// below describe the same material.
    /// </summary>
    public long MaterialId { get; set; }
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 规格型号
    /// </summary>
    public string MaterialSpecification { get; set; }

    /// <summary>
    /// 完工时间
    /// </summary>
    public DateTime? PlanFinishDate { get; set; }

    /// <summary>
    /// 生产工序ID
    /// </summary>
    public long OperId { get; set; }


    /// <summary>
    /// 工序序号
    /// </summary>
    public int OperNo { get; set; }

    /// <summary>
    /// 工序
    /// </summary>
    public string OperNumber { get; set; }

    /// <summary>
    /// 工序名称
    /// </summary>
    public string OperName { get; set; }

    /// <summary>
    /// 上道工序
    /// </summary>
    public string PrevOperName { get; set; }

    /// <summary>
    /// 上序完工数量
    /// </summary>
    public decimal? PrevFinishQty { get; set; }

    /// <summary>
    /// 是否委外工序
    /// </summary>
    public bool IsOutSrc { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Memo { get; set; }

    /// <summary>
    /// 开工工单ID
    /// </summary>
    public long? OperStartWorkId { get; set; }

    /// <summary>
    /// 条码档案ID
    /// </summary>
    public long? BarcodeId { get; set; }

    /// <summary>
    /// 条码流水号
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 条码数量
    /// </summary>
    public decimal? BarcodeQty { get; set; }


    /// <summary>
    /// Nullable, so null is a third state that is not the same as false; check HasValue before
    /// reading it as a plain flag.
    /// </summary>
    public bool? IsCheckPassStation { get; set; }

    /// <summary>
    /// 合格
    /// </summary>
    public string OkNg { get; set; }

    /// <summary>
    /// 销售单号
    /// </summary>
    public string SalBillNo { get; set; }

    /// <summary>
    /// 已用人工时
    /// </summary>
    public decimal UsedHumanTime { get; set; }
}

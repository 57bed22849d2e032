using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 生产订单工序列表信息
/// </summary>
public class PrdOperReportDeskMiOperInfo
{
    /// <summary>
    /// 生產訂單 主鍵
    /// </summary>
    public long CurMiId { get; set; }
    /// <summary>
    /// 生產訂單 號碼
    /// </summary>
    public string CurMiBillNo { get; set; }

    /// <summary>
    /// 派工主鍵
    /// </summary>
    public long? CurDispatchId { get; set; }

    /// <summary>
    /// 工序主键
    /// </summary>
    public long? CurOperId { get; set; }

    /// <summary>
    /// 工序序号
    /// </summary>

    public int? CurOperNo { get; set; }

    /// <summary>
    /// 当前条码档案id
    /// </summary>
    public long? CurBarcodeId { get; set; }

    /// <summary>
    /// 上料条码
    /// </summary>
    public string CurBarcode { get; set; }

    /// <summary>
    /// 订单工序列表
    /// </summary>
    public List<PrdOperReportDeskOper> OperList { get; set; }
}

/// <summary>
/// 生产订单工序信息
/// </summary>
public class PrdOperReportDeskOper
{
    /// <summary>
    /// 生产订单分录ID
    /// </summary>
    public long MiEntryId { get; set; }
    /// <summary>
    /// 工序序号
    /// </summary>
    public int OperNo { get; set; }

    /// <summary>
    /// 工序ID
    /// </summary>
    public long OperId { get; set; }

    /// <summary>
    /// 工序
    /// </summary>
    public string OperNumber { get; set; }

    /// <summary>
    /// 工序名称
    /// </summary>
    public string OperName { get; set; }

    /// <summary>
    /// 应完工数量
    /// </summary>
    public decimal OperQty { get; set; }

    /// <summary>
    /// 已转出数
    /// </summary>
    public decimal TransOutQty { get; set; }

    /// <summary>
    /// 已转入数
    /// </summary>
    public decimal ReceiveQty { get; set; }

    /// <summary>
    /// 已完成数量
    /// </summary>
    public decimal FinishQty { get; set; }

    /// <summary>
    /// 合格数
    /// </summary>
    public decimal QualifiedQty { get; set; }

    /// <summary>
    /// 不合格数
    /// </summary>
    public decimal UnqualifiedQty { get; set; }

    /// <summary>
    /// 返工数
    /// </summary>
    public decimal ReworkQty { get; set; }

    /// <summary>
    /// 报废数
    /// </summary>
    public decimal ScrapQty { get; set; }

    /// <summary>
    /// 已委外数
    /// </summary>
    public decimal OutSrcQty { get; set; }

    /// <summary>
    /// 可报工派工数
    /// </summary>
    public decimal CanExecQty { get; set; }

    /// <summary>
    /// 是否委外工序
    /// </summary>
    public bool IsOutSrc { get; set; }

    /// <summary>
    /// 工序状态
    /// </summary>
    public PrdOperStatus OperStatus { get; set; }
}

using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Proj.ThirdSys.Dto;

/// <summary>
/// Wrapper for one press-line push call. Data has no initialiser, so an omitted Data stays null.
/// </summary>
public class ThirdSysPressLineDataPushInput
{
    /// <summary>
    /// 数据对象
    /// </summary>
    public List<ThirdSysPressLineDataPush> Data { get; set; }
}

/// <summary>
/// One press-line production report for a work order. BeginDate and EndDate are non-nullable, so an
/// omitted time arrives as DateTime.MinValue. The quantity fields likewise arrive as 0 when
/// omitted.
/// </summary>
public class ThirdSysPressLineDataPush
{
    /// <summary>
    /// MUST生产工单的编码
    /// </summary>
    public string MoBillNo { get; set; }

    /// <summary>
    /// 生产开始时间
    /// </summary>
    public DateTime BeginDate { get; set; }

    /// <summary>
    /// 生产结束时间
    /// </summary>
    public DateTime EndDate { get; set; }

    /// <summary>
    /// No value set is enforced here. Any string, or null, is accepted.
    /// </summary>
    public string Status { get; set; }

    /// <summary>
    /// 合格数量
    /// </summary>
    public decimal QualifiedQty { get; set; }

    /// <summary>
    /// 产量
    /// </summary>
    public decimal ProduceQty { get; set; }

    /// <summary>
    /// Both Solside lists start empty, so an omitted side yields an empty list. An explicit null in
    /// the body can still replace it.
    /// </summary>
    public string DeviceNo { get; set; }

    /// <summary>
    /// 当前生产操作人的编码，
    /// </summary>
    public string Operator { get; set; }

    /// <summary>
    /// SolSideDetail或系统算出来的
    /// </summary>
    public List<ThirdSysPressLineDataSolside> Solside1 { get; set; } = new List<ThirdSysPressLineDataSolside>();

    /// <summary>
    ///  SolSideDetail或系统算出来的
    /// </summary>
    public List<ThirdSysPressLineDataSolside> Solside2 { get; set; } = new List<ThirdSysPressLineDataSolside>();
}

/// <summary>
/// One side measurement entry. All four values are kept as strings, so no numeric format is checked
/// on receipt.
/// </summary>
public class ThirdSysPressLineDataSolside
{
    /// <summary>
    /// 时间独立、 设备单号分别统计
    /// </summary>
    public string T1 { get; set; }

    /// <summary>
    /// 时间独立、 设备单号分别统计
    /// </summary>
    public string T2 { get; set; }

    /// <summary>
    /// 时间独立、 设备单号分别统计
    /// </summary>
    public string T3 { get; set; }

    /// <summary>
    /// TD
    /// </summary>
    public string TD { get; set; }
}

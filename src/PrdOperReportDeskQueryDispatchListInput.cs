using Admin.NET.Core;
using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 派工单列表搜索参数
/// </summary>
public class PrdOperReportDeskQueryDispatchListInput : BasePageInput
{
    /// <summary>
    /// 生产订单ID
    /// </summary>
    public long? MiId { get; set; }

    /// <summary>
    /// 生产工序ID
    /// </summary>
    public long? OperId { get; set; }

    /// <summary>
    /// 分派单ID
    /// </summary>
    public long? DispatchId { get; set; }

    /// <summary>
    /// 排除派工Ids
    /// </summary>
    public List<long> ExcludeDispatchIds { get; set; } = new List<long>();

    /// <summary>
    /// 订单编号
    /// </summary>
    public string OrderBillNo { get; set; }

    /// <summary>
    /// 生产工序名称
    /// </summary>
    public string OperName { get; set; }

    /// <summary>
    /// 生产订单号
    /// </summary>
    public string MiBillNo { get; set; }


    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 派工状态
    /// </summary>
    public PrdDispatchStatus? DispatchStatus { get; set; }

    /// <summary>
    /// 是否开工工序
    /// </summary>
    public bool IsStartWorkOp { get; set; }

    /// <summary>
    /// 员工工号
    /// </summary>
    public string OperEmpNumber { get; set; }

    /// <summary>
    /// 员工姓名
    /// </summary>
    public string OperEmpName { get; set; }


    /// <summary>
    /// 开工时间范围起
    /// </summary>
    public DateTime? StartTimeBegin { get; set; }

    /// <summary>
    /// 开工时间范围止
    /// </summary>
    public DateTime? StartTimeEnd { get; set; }

    /// <summary>
    /// 条码档案id
    /// </summary>

    public long? BarcodeId { get; set; }

    /// <summary>
    /// 查询内容（取第一个匹配单号、物料与派工单号）
    /// </summary>
    public List<string> QueryFields { get; set; }

    /// <summary>
    /// 工序类别
    /// </summary>
    public long? OperCategoryId { get; set; }

    /// <summary>
    /// 0 已完工（含强制关闭）的制令单，1 未完工的制令单
    /// </summary>
    public int? EndOperType { get; set; }
}

using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 单据条码批量放行桌面端输出
/// </summary>
public class QmBarcodeBatchReleaseDeskOutput
{
    /// <summary>
    /// 条码ID
    /// </summary>
    public long BarcodeId { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 生产汇报主表ID
    /// </summary>
    public long MiId { get; set; }

    /// <summary>
    /// 生产汇报分录ID
    /// </summary>
    public long MiEntryId { get; set; }

    /// <summary>
    /// 生产汇报单号
    /// </summary>
    public string MiBillNo { get; set; }

    /// <summary>
    /// 检验单主表ID
    /// </summary>
    public long InspectBillId { get; set; }

    /// <summary>
    /// 检验单号
    /// </summary>
    public string InspectBillNo { get; set; }

    /// <summary>
    /// 检验业务类型
    /// </summary>
    public QmInspectBusinessType InspectBusinessType { get; set; }

    /// <summary>
    /// 报检数量
    /// </summary>
    public decimal ApplyQty { get; set; }

    /// <summary>
    /// 物料标识
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料代码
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
    /// 报检人Id
    /// </summary>
    public long? ApplyOperId { get; set; }

    /// <summary>
    /// 报检人
    /// </summary>
    public string ApplyOperName { get; set; }
}

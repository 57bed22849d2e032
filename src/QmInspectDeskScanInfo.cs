using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 质量检验 - 扫码反馈信息
/// </summary>
public class QmInspectDeskScanInfo
{
    /// <summary>
    /// 单据种类标识
    /// </summary>
    public string BillKey { get; set; }

    /// <summary>
    /// 单据主键
    /// </summary>
    public long? BillId { get; set; }

    /// <summary>
    /// 单据行主键
    /// </summary>
    public long? BillEntryId { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>
    public string BillNo { get; set; }
    
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>
    /// 物料主键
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
    /// 物料规格
    /// </summary>
    public string MaterialSpecification { get; set; }

    /// <summary>
    /// 工序主键
    /// </summary>
    public long? OperId { get; set; }

    /// <summary>
    /// 工序
    /// </summary>
    public string OperName { get; set; }

    /// <summary>
    /// 工段号
    /// </summary>
    public int? OperNo { get; set; }
    
    /// <summary>
    /// 启用条码返修台
    /// </summary>
    public bool IsEnableBarcodeRepairDesk { get; set; }

    /// <summary>
    /// 条码列表
    /// </summary>
    public List<QmInspectDeskBarcodeInfo> BarcodeInfos { get; set; }
}

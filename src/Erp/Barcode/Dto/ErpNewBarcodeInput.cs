using System.Collections.Generic;

namespace Lanvirex.Application.Erp.Barcode.Dto;

/// <summary>
/// 根据组合ID集生成条码的输入参数
/// </summary>
public class ErpNewBarcodeInput
{
    /// <summary>
    /// 每个条码的数量
    /// </summary>
    public decimal? PerQty { get; set; }

    /// <summary>
    /// 总数量
    /// </summary>
    public decimal? TotalQty { get; set; }

    /// <summary>
    /// 组合ID集
    /// </summary>
    public List<ErpComboId> ComboIds { get; set; } = [];

    /// <summary>
    /// 批次号补位长度
    /// </summary>
    public int? BatchNoPadding { get; set; }
}

/*
 * Page input for a barcode model's bills, adding ERP combo ids.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型的单据分页输入：查询条件、排序与分页；ComboIds 不为空时只取这些单据行
/// </summary>
public class BarModelBillPageInput : CustomPageInput
{
    /// <summary>
    /// Starts as an empty list, not null.
    /// </summary>
    public List<ErpComboId> ComboIds { get; set; } = new List<ErpComboId>();
}

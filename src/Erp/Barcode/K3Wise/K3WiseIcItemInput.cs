/*
 * Filter fields for the item master list in K3WiseIcItemService, matched against item number, name
 * and model.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// K3Wise 物料查询条件
/// </summary>
public class K3WiseIcItemInput : ErpPageInput
{
    public string ItemNumber { get; set; }
    public string ItemName { get; set; }
    public string ItemModel { get; set; }
}

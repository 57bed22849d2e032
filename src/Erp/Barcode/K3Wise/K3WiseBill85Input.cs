/*
 * Filter fields for the production task list in K3WiseBill85Service. The check-date range is
 * compared by day, and LimitQty selects tasks by their remaining quantity.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Erp.Barcode.K3Wise;

/// <summary>
/// K3Wise 生产任务单查询条件
/// </summary>
public class K3WiseBill85Input : ErpPageInput
{
    public string BillNo { get; set; }
    public string ItemNumber { get; set; }
    public string ItemName { get; set; }
    public DateTime? CheckDateBegin { get; set; }
    public DateTime? CheckDateEnd { get; set; }
    public string WorkShopNumber { get; set; }
    public string WorkShopName { get; set; }

    /// <summary>
    /// 数量查询：0 全部，1 未完工数量为0，2 未完工数量不为0
    /// </summary>
    public int? LimitQty { get; set; }
}

/*
 * Request to unbind listed barcode ids, tagged with the operation transaction they belong to.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

public class BdContainerUnbindBarcodeInput
{
    /// <summary>
    /// 操作事务Id
    /// </summary>
    public long OpTranId { get; set; }

    /// <summary>
    /// 条码列表
    /// </summary>
    public List<long> BarcodeIds { get; set; } = new List<long>();
}

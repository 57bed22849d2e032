/*
 * Request naming one container and the barcode ids to bind to it; the id list starts empty.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application;

public class BdContainerBindBarcodeInput
{
    /// <summary>
    /// 包装容器Id
    /// </summary>
    public long ContainerId { get; set; }

    /// <summary>
    /// 条码列表
    /// </summary>
    public List<long> BarcodeIds { get; set; } = new List<long>();
}

/*
 * Request for logging one container event of a given type and operation transaction against a list
 * of barcode ids.
 */
using System.ComponentModel.DataAnnotations;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class BdContainerAddLogInput
{
    public long ContainerId { get; set; }


    public BdContainerLogType LogType { get; set; }


    public long OpTranId { get; set; }


    public List<long> BarcodeIds { get; set; } = new List<long>();
}

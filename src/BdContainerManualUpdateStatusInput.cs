/*
 * Request to move the listed containers to one target status.
 */
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class BdContainerManualUpdateStatusInput
{
    public List<long> Ids { get; set; }


    public BdContainerStatus TargetStatus { get; set; }
}

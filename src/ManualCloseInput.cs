/*
 * Manual close request: the inherited entry ids plus a reason for the close.
 */
namespace Lanvirex.Application;

public class ManualCloseInput : EntryIdsInput
{
    // 强制关闭原因
    public string CloseReason { get; set; }
}

/*
 * Two sync kinds: Cancel is 0 and ASNPush is 1.
 */
namespace Lanvirex.Core.Enum;

public enum SyncAlnedorType
{
    Cancel,
    ASNPush,
}

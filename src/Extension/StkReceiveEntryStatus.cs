namespace Lanvirex.Application.Extension;

public enum StkReceiveEntryStatus
{
    Finish,
}

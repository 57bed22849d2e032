namespace Lanvirex.Core.Enum;

public enum BarcodeStatus
{
    Submit,
    作废,
    已报废,
    Enabled,
    Init,
    Disused,
    Normal,
    Hide,
    NG,
    Boxing,
    Removed,
    发起,
}

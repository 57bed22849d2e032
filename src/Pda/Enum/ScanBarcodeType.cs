namespace Lanvirex.Application.Pda.Enum;

/// <summary>扫码方式: 直接按条码数量扫描, 或先确认(修改)数量再扫描</summary>
public enum ScanBarcodeType
{
    Normal,
    Modify,
}

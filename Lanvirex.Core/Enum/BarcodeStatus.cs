/*
 * 作废 and 报废 alias the values 1 and 2. The members after them count on from 2, so Init is 3 and 出库
 * is 11.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 条码状态（BarBarcode）
/// </summary>
public enum BarcodeStatus
{
    [Description("正常")]
    Normal = 0,
    [Description("作废")]
    Disused = 1,
    作废 = Disused,
    [Description("报废")]
    已报废 = 2,
    报废 = 已报废,
    Init,
    Submit,
    发起,
    Enabled,
    Hide,
    NG,
    Boxing,
    Removed,
    出库,
}

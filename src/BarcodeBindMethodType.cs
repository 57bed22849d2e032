/*
 * Enum for binding a barcode into or out of a package, with values 0 and 1.
 */
using System.ComponentModel;

namespace Lanvirex.Application;

/// <summary>
/// 条码与包装的绑定方式：装入或取出
/// </summary>
public enum BarcodeBindMethodType
{
    [Description("装入")]
    In = 0,
    [Description("取出")]
    Out = 1,
}

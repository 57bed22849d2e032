/*
 * Names differ from their Descriptions: Barcode 0 is shown as 装箱 and UnBarcode 2 as 拆箱.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 包装日志类型
/// </summary>
public enum PackageLogType
{
    [Description("装箱")]
    Barcode = 0,
    [Description("建箱")]
    Create = 1,
    [Description("拆箱")]
    UnBarcode = 2,
}

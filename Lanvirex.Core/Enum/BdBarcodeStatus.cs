/*
 * Values 0 to 5 are explicit, and later members count on from 5: Checked is 6, Void 29, 作废 33,
 * Hide 40 and Incomplete 41. Void and 作废, NoUse and 未使用, and Stock and inStock are each distinct
 * values.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>
/// 条码状态（BdBarcode）；Stock(5) 为在库
/// </summary>
public enum BdBarcodeStatus
{
    [Description("未使用")]
    NoUse = 0,
    待打印 = 1,
    [Description("就绪")]
    Ready = 2,
    [Description("生产中")]
    InProduction = 3,
    待入库 = 4,
    [Description("在库")]
    Stock = 5,
    Checked,
    Clean,
    Confirmed,
    Destroy,
    Disable,
    Effect,
    Generated,
    IQC检验合格,
    InUse,
    Init,
    Locked,
    Normal,
    NotApplicable,
    PendingInspection,
    QAAccepted,
    QAQualified,
    Qc,
    Qualified,
    Release,
    Scrapped,
    Sended,
    Standby,
    UnQualified,
    [Description("作废")]
    Void,
    inStock,
    不良,
    二维码解析,
    作废,
    已冻结,
    已完成,
    已审核,
    待检,
    未使用,
    非条码,
    [Description("隐藏")]
    Hide,
    [Description("未完成")] Incomplete,
}

using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer;

/// <summary>
/// 调拨单的链接参数(生产入库调拨单等的基类)
/// </summary>
public class LocalBillLinkStkTransfer : LocalBillLinkParamBase
{
    public override string Key { get; set; } = "_StkTransfer";
}

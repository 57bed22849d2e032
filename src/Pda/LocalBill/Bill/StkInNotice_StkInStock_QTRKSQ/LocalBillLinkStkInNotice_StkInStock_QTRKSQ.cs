/*
 * Link definition for source bill type QTRKSQ that keeps every base link behavior and changes only
 * the key and the accepted source bill types.
 */
using Lanvirex.Application.Pda.LocalBill.Bill;
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock_QTRKSQ;

public class LocalBillLinkStkInNotice_StkInStock_QTRKSQ : LocalBillLinkStkInNotice_StkInStock
{
    public override string Key { get; set; } = "StkInNotice_StkInStock_QTRKSQ";

    public override List<string> SourceBillTypes { get; set; } = new List<string>() { "QTRKSQ" };
}

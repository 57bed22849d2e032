/*
 * Defines a StkInNotice-to-StkInStock link variant with its own key, and with THTZD as its only
 * source bill type.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock_THTZD
{
    public class LocalBillLinkStkInNotice_StkInStock_THTZD : StkInNotice_StkInStock.LocalBillLinkStkInNotice_StkInStock
    {
        public override string Key { get; set; } = "StkInNotice_StkInStock_THTZD";
        public override List<string> SourceBillTypes { get; set; } = new List<string> { "THTZD" };
    }
}

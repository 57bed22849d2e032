/*
 * Defines a StkOutNotice-to-StkOutStock link variant keyed StkOutNotice_StkOutStock_QTCKSQ, with
 * QTCKSQ as its only source bill type.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock_QTCKSQ
{
    public class LocalBillLinkStkOutNotice_StkOutStock_QTCKSQ : StkOutNotice_StkOutStock.LocalBillLinkStkOutNotice_StkOutStock
    {
        public override string Key { get; set; } = "StkOutNotice_StkOutStock_QTCKSQ";
        public override List<string> SourceBillTypes { get; set; } = new List<string> { "QTCKSQ" };
    }
}

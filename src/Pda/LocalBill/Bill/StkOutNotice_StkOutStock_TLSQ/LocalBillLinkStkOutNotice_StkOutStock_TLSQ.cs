/*
 * Defines a StkOutNotice-to-StkOutStock link variant keyed StkOutNotice_StkOutStock_TLSQ, with
 * TLSQ as its only source bill type.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock_TLSQ
{
    public class LocalBillLinkStkOutNotice_StkOutStock_TLSQ : StkOutNotice_StkOutStock.LocalBillLinkStkOutNotice_StkOutStock
    {
        public override string Key { get; set; } = "StkOutNotice_StkOutStock_TLSQ";
        public override List<string> SourceBillTypes { get; set; } = new List<string> { "TLSQ" };
    }
}

/*
 * Model for the TLSQ variant of the StkOutNotice-to-StkOutStock bill. It has its own key and
 * replaces the base lookup preparation with nothing.
 */
using Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using System;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock_TLSQ
{
    public class PdaLocalBillStkOutNotice_StkOutStock_TLSQModel : PdaLocalBillStkOutNotice_StkOutStockModel
    {
        public override string Key => "StkOutNotice_StkOutStock_TLSQ";
        public PdaLocalBillStkOutNotice_StkOutStock_TLSQModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        /// <summary>
        /// Left empty, so the base lookup preparation is skipped and the input is not modified
        /// here.
        /// </summary>
        protected override void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input)
        {

        }
    }
}

/*
 * Model for the THTZD variant of the StkInNotice-to-StkInStock bill. It differs from its base only
 * by its key and by skipping the base lookup preparation.
 */
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using System;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock_THTZD
{
    public class PdaLocalBillStkInNotice_StkInStock_THTZDModel : PdaLocalBillStkInNotice_StkInStockModel
    {
        public override string Key => "StkInNotice_StkInStock_THTZD";
        public PdaLocalBillStkInNotice_StkInStock_THTZDModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// This empty override never calls the base BeforeLookupBdQuery, so lookup inputs are not
        /// adjusted before the query.
        /// </summary>
        protected override void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input)
        {
            
        }

    }
}

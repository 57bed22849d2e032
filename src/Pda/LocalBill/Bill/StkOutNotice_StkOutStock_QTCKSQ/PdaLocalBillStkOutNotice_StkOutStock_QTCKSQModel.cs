/*
 * Model for the QTCKSQ variant of the StkOutNotice-to-StkOutStock bill. Only its Key differs, so
 * every behavior comes from the base model.
 */
using System;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock_QTCKSQ
{
    public class PdaLocalBillStkOutNotice_StkOutStock_QTCKSQModel : StkOutNotice_StkOutStock.PdaLocalBillStkOutNotice_StkOutStockModel
    {
        public override string Key => "StkOutNotice_StkOutStock_QTCKSQ";
        public PdaLocalBillStkOutNotice_StkOutStock_QTCKSQModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}

/*
 * Plugs StkOutNotice bills into the shared local-bill barcode builder, overriding only the key and
 * the service. Schema, field selection and row mapping stay as the base defines them.
 */
using System;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Barcode.LocalBill.Bills
{
    public class PdaLocalBillBuildBarcodeBarStkOutNoticeModel : PdaLocalBillBuildBarcodeBaseModel<StkOutNotice>
    {
        public PdaLocalBillBuildBarcodeBarStkOutNoticeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }


        public override string Key => "PdaLocalBillBarStkOutNotice";

        /// <summary>
        /// Resolved from ServiceProvider on each read.
        /// </summary>
        protected override StkBaseBillService<StkOutNotice> StkBaseBillService =>
            Furion.App.GetService<StkOutNoticeService>(ServiceProvider);
    }
}

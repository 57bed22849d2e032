/*
 * Plugs StkReceive bills into the shared local-bill barcode builder, overriding only the key and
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
    public class PdaLocalBillBuildBarcodeBarStkReceiveModel : PdaLocalBillBuildBarcodeBaseModel<StkReceive>
    {
        public PdaLocalBillBuildBarcodeBarStkReceiveModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }


        public override string Key => "PdaLocalBillBarStkReceive";

        /// <summary>
        /// Resolved from ServiceProvider on each read.
        /// </summary>
        protected override StkBaseBillService<StkReceive> StkBaseBillService =>
            Furion.App.GetService<StkReceiveService>(ServiceProvider);
    }
}

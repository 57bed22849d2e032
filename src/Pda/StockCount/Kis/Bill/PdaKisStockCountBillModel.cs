/*
 * Reuses the Wise stock-count bill model unchanged except for Key, which becomes "KisStockCount";
 * the constructor only forwards the service provider.
 */
using System;
using Furion.DependencyInjection;
using Lanvirex.Application.Pda.StockCount.Wise.Bill;

namespace Lanvirex.Application.Pda.StockCount.Kis.Bill;
public class PdaKisStockCountBillModel : PdaWiseStockCountBillModel
{
    public override string Key { get; set; } = "KisStockCount";

    public PdaKisStockCountBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}

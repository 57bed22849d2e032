using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.Push.Bill;

public class StkStockCountPushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public StkStockCountPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
}

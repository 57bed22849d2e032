using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud;

public class StkInStockPushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public virtual Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public StkInStockPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
    public StkInStockPushHandle() { }
}

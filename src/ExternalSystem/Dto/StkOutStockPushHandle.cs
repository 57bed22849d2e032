using Lanvirex.Application.ExternalSystem;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.Dto;

public class StkOutStockPushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public virtual Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public StkOutStockPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
    public StkOutStockPushHandle() { }
}

using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.Dto;

public class StkReceivePushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public virtual Task UpdateFlag(List<StkReceivePushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public StkReceivePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
}

using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill;

public class StkBatchAdjustPushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public virtual Task UpdateFlag(List<StkBatchAdjustPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public StkBatchAdjustPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
}

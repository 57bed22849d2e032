using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using SqlSugar;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class StkTransferPushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public virtual Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public StkTransferPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
}

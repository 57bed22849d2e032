using Lanvirex.Application.ExternalSystem;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.Dto;

public class StkAdjustmentPushHandle
{
    protected virtual List<string> QueryBillTypes { get; set; }
    public virtual Task UpdateFlag(List<StkAdjustmentPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public virtual Task<List<StkAdjustmentPushData>> QueryLocalObject(DateTime? queryBeginTime, DateTime? queryEndTime, IList<string> queryBillNos) => throw new NotImplementedException();
    public StkAdjustmentPushHandle() { }
    public StkAdjustmentPushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
}

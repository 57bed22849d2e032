using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.Dto;

public class BasePushHandle<T>
{
    public virtual Task<List<T>> QueryLocalObject(DateTime? queryBeginTime, DateTime? queryEndTime, IList<string> queryBillNos) => throw new NotImplementedException();
    public virtual Task UpdateFlag(List<T> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) => throw new NotImplementedException();
    public BasePushHandle(IServiceProvider serviceProvider, ISqlSugarClient context) { }
    protected Task QueryUserList(object arg1) => throw new NotImplementedException();
    protected string GeneralBillStatus { get; set; }
    protected string PublicStatus { get; set; }
    protected string DocumentStatusEnum { get; set; }
    protected Task QueryEmployeeList(object arg1) => throw new NotImplementedException();
}

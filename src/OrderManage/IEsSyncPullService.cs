using Lanvirex.Application.ExternalSystem.Dto;

namespace Lanvirex.Application.OrderManage;

public interface IEsSyncPullService
{
    Task<List<EsSyncHandleResult>> PullByLastPullTime();
    Task<List<EsSyncHandleResult>> Pull(DateTime? beginTime, DateTime? endTime, List<string> arg3);
    string IEsSyncPullService { get; set; }
}

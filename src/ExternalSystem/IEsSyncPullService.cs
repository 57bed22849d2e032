using Lanvirex.Application.ExternalSystem.Dto;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 外部系统拉取服务：按命名 "EsType:SettingNumber" 注册
/// </summary>
public interface IEsSyncPullService
{
    /// <summary>从上一次拉取时间起拉取</summary>
    Task<List<EsSyncHandleResult>> PullByLastPullTime();

    /// <summary>按时间区间或单号拉取</summary>
    Task<List<EsSyncHandleResult>> Pull(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string>? queryBillNos = null);

    /// <summary>取本地对象，本地没有时按单号拉取</summary>
    Task<object?> GetLocalObjectOrPull(string billNo);
}

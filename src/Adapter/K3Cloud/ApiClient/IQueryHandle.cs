namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 查询处理器：K3CloudClient.QueryBillData 在查询前后依次调用
/// </summary>
public interface IQueryHandle
{
    /// <summary>
    /// 查询前改写参数；返回非null时直接作为查询结果，不再向服务器查询
    /// </summary>
    List<Dictionary<string, object>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache);

    /// <summary>
    /// 查询后处理结果
    /// </summary>
    void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, object>> result, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache);
}

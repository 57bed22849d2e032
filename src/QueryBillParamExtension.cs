using Lanvirex.Application.Adapter.K3Cloud;
using Newtonsoft.Json;

namespace Lanvirex.Application;

/// <summary>
/// 查询参数的扩展
/// </summary>
public static class QueryBillParamExtension
{
    /// <summary>
    /// 查询参数的 JSON 文本（写入拉取日志）
    /// </summary>
    public static string ToJson(this QueryBillParam source) => JsonConvert.SerializeObject(source);
}

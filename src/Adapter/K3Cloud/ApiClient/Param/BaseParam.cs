using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 金蝶接口参数基类
/// </summary>
public class BaseParam
{
    /// <summary>
    /// 接口要求的Json，未赋值(null)的参数不传
    /// </summary>
    public string ToJson() => JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
}

using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using System.Collections;


namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 在模型自定义实体中保存单据请求实体
/// </summary>
public class FlexSaveParam<T> : BaseParam
    where T : IEnumerable
{
    /// <summary>
    /// 构建函数
    /// </summary>
    public FlexSaveParam()
    {
    }

    /// <summary>
    /// 构建函数
    /// </summary>
    /// <param name="model">表单数据包</param>
    public FlexSaveParam(T model) : this()
    {
        // T must be a collection, so Model holds one or more entity rows rather than a single
        // object.
        Model = model;
    }

    /// <summary>
    /// 表单数据包
    /// </summary>
    public T Model { get; set; }
}

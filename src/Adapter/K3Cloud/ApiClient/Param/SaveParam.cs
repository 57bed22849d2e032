namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 保存单据请求实体
/// </summary>
public class SaveParam<T> : DraftParam<T>
{
    /// <summary>
    /// 构建函数
    /// </summary>
    public SaveParam()
    {
    }

    /// <summary>
    /// 构建函数
    /// </summary>
    /// <param name="model">表单数据包</param>
    public SaveParam(T model) : base(model)
    {
    }
}

using System.Collections.Generic;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

/// <summary>
/// 保存单据暂存请求实体
/// <para>只将单据保存至服务器，暂时不进行保存校验，支持插入或者修改数据</para>
/// </summary>
public class DraftParam<T> : BaseParam
{
    /// <summary>
    /// 需要更新数据的列集合（若不为空，则按该参数指定列进行更新，否则全部更新）
    /// </summary>
    public IList<string> NeedUpdateFields { get; set; } = new List<string>();

    /// <summary>
    /// 需要返回值的列集合（若不为空，则按该参数指定列进行返回，否则全部返回）
    /// </summary>
    public IList<string> NeedReturnFields { get; set; } = new List<string>();

    /// <summary>
    /// 构建函数
    /// </summary>
    public DraftParam()
    {
    }

    /// <summary>
    /// 构建函数
    /// </summary>
    /// <param name="model">表单数据包</param>
    public DraftParam(T model) : this()
    {
        // Chaining to this() keeps the list defaults, so NeedUpdateFields and NeedReturnFields
        // start empty, never null, meaning all fields.
        Model = model;
    }

    /// <summary>
    /// 是否删除单据体数据
    /// <para>只有当传入的Model里FormId指定的实体为单据体时，此属性才有效，用于当单据体数据为空（即长度为0）时，
    /// 具体的操作行为</para>
    /// <para>默认为False，表示对单据体数据为空时，直接忽略，系统整体对单据体数据的操作行为依然按以前执行；
    /// 如果为True，表示当单据体数据为空时，需要删除数据库中该单据体的全部数据行</para>
    /// </summary>
    public bool? IsDeleteEntry { get; set; }

    /// <summary>
    ///  子系统Id
    /// </summary>
    public string SubSystemId { get; set; }

    /// <summary>
    ///  是否校验基础资料字段有效性（true 0验证，false不验证）（慎用，影响服务器速度）
    /// </summary>
    public bool? IsVerifyBaseDataField { get; set; }

    /// <summary>
    /// 是否删除单据体数据
    ///  单据体数据操作，如果单据体数据为空不做任何操作
    /// </summary>
    public bool? IsEntryBatchFill { get; set; }

    /// <summary>
    /// 是否启用表单校验公式的校验（true不启动，false启动，默认false，主要针对单据体启用校验公式的情况下使用）
    /// </summary>
    public bool? ValidateFlag { get; set; }

    /// <summary>
    ///  是否编码查询（默认为false）
    /// </summary>
    public bool? NumberSearch { get; set; }

    /// <summary>
    /// 是否用计量单位换算率自动调整计量单位对应的数量字段值（true 调整，false不调整）
    /// </summary>
    public bool? IsAutoAdjustField { get; set; }

    /// <summary>
    /// 交互标记
    /// </summary>
    public string InterationFlags { get; set; }

    /// <summary>
    /// 是否忽略交互标记。交互类型，IF 值类型为bool型， true:跳过交互项，false：依然作为交互项返回给前端
    /// </summary>
    public bool? IgnoreInterationFlag { get; set; }

    /// <summary>
    /// 表单数据包
    /// </summary>
    public T Model { get; set; }
}

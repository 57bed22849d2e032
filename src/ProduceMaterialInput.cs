using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 生产返还条码产成品查询入参
/// </summary>
public class ProduceMaterialInput : BasePageInput
{
    /// <summary>
    /// 产品代码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 产品批号
    /// </summary>
    public string BatchNo { get; set; }
}

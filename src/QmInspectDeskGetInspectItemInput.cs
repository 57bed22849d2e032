using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 现场质量检验-获取检验项目输入
/// </summary>
public class QmInspectDeskGetInspectItemInput
{
    /// <summary>
    /// 业务类型
    /// </summary>
    public QmInspectBusinessType BusinessType { get; set; }

    /// <summary>
    /// 物料主键
    /// </summary>
    public long? MaterialId { get; set; }

    /// <summary>
    /// 工序
    /// </summary>
    public long? OperId { get; set; }
}

using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

/// <summary>
/// 包装容器查找输出
/// </summary>
public class BdContainerLookupOutput
{
    /// <summary>
    /// 包装容器ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 包装容器编码
    /// </summary>
    public string Number { get; set; }
}

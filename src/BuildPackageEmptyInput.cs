namespace Lanvirex.Application;

/// <summary>
/// 拼垛——构建空垛码传入参数
/// </summary>
public class BuildPackageEmptyInput : BuildEmptyInput
{
    /// <summary>
    /// 垛码
    /// </summary>
    public BarPackage Package { get; set; }
}

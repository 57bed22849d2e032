/*
 * Reply and request shapes for production machine calls; replies carry only a code string, and
 * requests carry a serial number and a result value.
 */
namespace Lanvirex.Application.ExternalSystem.Dto;

/// <summary>
/// 统一返回格式
/// </summary>
public class ProductionMachineInterfaceOutput
{
    /// <summary>
    /// 返回错误代码
    /// </summary>
    public string Code { get; set; } = string.Empty;

    public static ProductionMachineInterfaceOutput Success()
    {
        // Code holds the enum member's name, so Success always reports M0001 and Fail reports the
        // name of whichever code is passed in.
        return new ProductionMachineInterfaceOutput() { Code = ProductionMachineInterfaceCode.M0001.ToString() };
    }
    public static ProductionMachineInterfaceOutput Fail(ProductionMachineInterfaceCode code)
    {
        return new ProductionMachineInterfaceOutput() { Code = code.ToString() };
    }
}

/// <summary>
/// 生产机器通用接口输入参数
/// </summary>
public class ProductionMachineInterfaceInput
{

    /// <summary>
    ///SN码
    /// </summary>
    public string Sn { get; set; } = null!;

    /// <summary>
    ///成品检测结果，1-OK,2-NG
    /// </summary>
    public string Result { get; set; } = null!;
}

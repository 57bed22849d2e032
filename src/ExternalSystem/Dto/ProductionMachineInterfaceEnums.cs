/*
 * Enumerations of interface codes and of numbered result reasons, each reason tagged with a
 * Description text.
 */
using System.ComponentModel;

namespace Lanvirex.Application.ExternalSystem.Dto
{
    /// <summary>
    /// Members are implicitly numbered 0, 1 and 2 in declaration order, so reordering them changes
    /// their values.
    /// </summary>
    public enum ProductionMachineInterfaceCode
    {
        M0001,
        M00203,
        M00214
    }

    /// <summary>
    /// Values are explicit, so reordering keeps 1 to 6 and 99.
    /// </summary>
    public enum ProductionMachineInterfaceReason
    {
        [Description("操作成功")]
        Success = 1,

        [Description("条形码不存在")]
        BarcodeNotFound = 2,

        [Description("测试结果无效")]
        InvalidResult = 3,

        [Description("设备凭证为空")]
        EmptyAccessToken = 4,

        [Description("未找到条码当前工序")]
        CurrentOperNotFound = 5,

        [Description("非当前设备报工")]
        CurrentEquipmentMismatch = 6,

        [Description("未处理异常")]
        UnexpectedError = 99
    }
}

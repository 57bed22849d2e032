using System.ComponentModel;

namespace Lanvirex.Application.Service.Pda.Enum
{
    /// <summary>
    /// Warn is zero, so an unset value falls back to a non-interrupting warning. Permission's
    /// description marks it as not yet supported.
    /// </summary>
    public enum PdaFifoHintType
    {
        /// <summary>
        /// 警告
        /// </summary>
        [Description("警告,不中断")]
        Warn = 0,

        /// <summary>
        /// 抛错
        /// </summary>
        [Description("抛错,中断")]
        Error = 1,

        /// <summary>
        /// 密码验证
        /// </summary>
        [Description("密码放行")]
        Password = 2,

        /// <summary>
        /// 权限
        /// </summary>
        [Description("权限控制 (暂不支持)")]
        Permission = 3,
    }
}

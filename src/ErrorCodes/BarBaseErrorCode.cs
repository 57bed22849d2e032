using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes
{
    /// <summary>
    /// 条码基础错误代码
    /// </summary>
    [ErrorCodeType]
    public enum BarBaseErrorCode
    {
        /// <summary>
        /// 类型不是举枚类: {0}
        /// </summary>
        [ErrorCodeItemMetadata("类型不是举枚类: {0}")]
        BarBase_1000,

        /// <summary>
        /// 没找到类型: {0}
        /// </summary>
        [ErrorCodeItemMetadata("没找到类型: {0}")]
        BarBase_1001,
    }
}

using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes
{
    /// <summary>
    /// 基础资料错误代码
    /// </summary>
    [ErrorCodeType]
    public enum BdBaseErrorCode
    {
        /// <summary>
        /// 没找到基类BaseBdService
        /// </summary>
        [ErrorCodeItemMetadata("没找到基类BaseBdService")]
        BDBase_1000
    }
}

using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes
{
    /// <summary>
    /// 条码调整错误代码
    /// </summary>
    [ErrorCodeType]
    public enum BarAdjustErrorCode
    {
        /// <summary>
        /// 系统错误 ,[{0}]不存在
        /// </summary>
        [ErrorCodeItemMetadata("系统错误 ,[{0}]不存在")]
        BARADJUST_1000,

        /// <summary>
        /// 没有找到单据[{0}]可回滚记录
        /// </summary>
        [ErrorCodeItemMetadata("没有找到单据[{0}]可回滚记录")]
        BARADJUST_1001,

        /// <summary>
        /// 条码[{0}]没有可回滚记录
        /// </summary>
        [ErrorCodeItemMetadata("条码[{0}]没有可回滚记录")]
        BARADJUST_1002,
        
        /// <summary>
        /// 条码[{0}]已做其它操作或已回滚,现在能回滚的单号为[{1}]
        /// </summary>
        [ErrorCodeItemMetadata("条码[{0}]已做其它操作或已回滚,现在能回滚的单号为[{1}]")]
        BARADJUST_1003,
        
        /// <summary>
        /// 单据编号不能为空
        /// </summary>
        [ErrorCodeItemMetadata("单据编号不能为空")]
        BARADJUST_1004,
    }
}

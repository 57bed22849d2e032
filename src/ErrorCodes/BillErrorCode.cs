using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes
{
    /// <summary>
    /// 单据错误代码
    /// </summary>
    [ErrorCodeType]
    public enum BillErrorCode
    {
        /// <summary>
        /// 单据: {0} 已是审核状态，无法审核
        /// </summary>
        [ErrorCodeItemMetadata("单据: {0} 已是审核状态，无法审核")]
        BILL_1000,

        /// <summary>
        /// 单据: {0} 已是创建状态，无法反审核
        /// </summary>
        [ErrorCodeItemMetadata("单据: {0} 已是创建状态，无法反审核")]
        BILL_1001,

        /// <summary>
        /// 单据: {0} 已审核，无法更新
        /// </summary>
        [ErrorCodeItemMetadata("单据: {0} 已审核，无法更新")]
        BILL_1002,
        
        /// <summary>
        /// 单据: {0} 已审核，无法删除
        /// </summary>
        [ErrorCodeItemMetadata("单据: {0} 已审核，无法删除")]
        BILL_1003,
        
        /// <summary>
        /// 单据编号: {0} 已存在，无法增加
        /// </summary>
        [ErrorCodeItemMetadata("单据编号: {0} 已存在，无法增加")]
        BILL_1004,
        
        /// <summary>
        /// 明细需要至少一行数据
        /// </summary>
        [ErrorCodeItemMetadata("明细需要至少一行数据")]
        BILL_1005,
        
        /// <summary>
        /// 单据: {0} 已作废，不允许对作废状态的单据进行操作
        /// </summary>
        [ErrorCodeItemMetadata("单据: {0} 已作废，不允许对作废状态的单据进行操作")]
        BILL_1006,
        
        /// <summary>
        /// 单据: {0}，只有创建状态才允许作废
        /// </summary>
        [ErrorCodeItemMetadata("单据: {0}，只有创建状态才允许作废")]
        BILL_1007,
    }
}

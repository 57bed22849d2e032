using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes
{
    /// <summary>
    /// 箱码错误代码
    /// </summary>
    [ErrorCodeType]
    public enum BarPackageErrorCode
    {
        /// <summary>
        /// {0} 集合不能为空
        /// </summary>
        [ErrorCodeItemMetadata("{0} 集合不能为空")]
        PACKAGE_1000,

        /// <summary>
        /// {0} 已装箱
        /// </summary>
        [ErrorCodeItemMetadata("{0} 已装箱")]
        PACKAGE_1001,
        /// <summary>
        /// parentPackageId: {0} 不存在
        /// </summary>
        [ErrorCodeItemMetadata("parentPackageId: {0} 不存在")]
        PACKAGE_1002,
        
        /// <summary>
        /// 箱码: {0} 不存在
        /// </summary>
        [ErrorCodeItemMetadata("箱码: {0} 不存在")]
        PACKAGE_1003,
        /// <summary>
        /// 箱码: {0} 没有装入条码
        /// </summary>
        [ErrorCodeItemMetadata("箱码: {0} 没有装入条码")]
        PACKAGE_1004,
        /// <summary>
        /// 没找到箱码: {0}
        /// </summary>
        [ErrorCodeItemMetadata("没找到箱码: {0}")]
        PACKAGE_1005,
        /// <summary>
        /// 条码没有装箱: {0}
        /// </summary>
        [ErrorCodeItemMetadata("条码没有装箱: {0}")]
        PACKAGE_1006,
        /// <summary>
        /// {0} 已禁用
        /// </summary>
        [ErrorCodeItemMetadata("{0} 已禁用")]
        PACKAGE_1007,
        /// <summary>
        /// {0} 已装托
        /// </summary>
        [ErrorCodeItemMetadata("{0} 已装托")]
        PACKAGE_1008,
        
        
    }
}

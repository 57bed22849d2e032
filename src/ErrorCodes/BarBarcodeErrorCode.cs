using Furion.FriendlyException;

namespace Lanvirex.Application.ErrorCodes
{
    /// <summary>
    /// 条码错误代码
    /// </summary>
    [ErrorCodeType]
    public enum BarBarcodeErrorCode
    {
        /// <summary>
        /// {0} 集合不能为空
        /// </summary>
        [ErrorCodeItemMetadata("{0} 集合不能为空")]
        BARCODE_1000,

        /// <summary>
        /// 物料编码：{0} 启用批号管理，批号不能为空
        /// </summary>
        [ErrorCodeItemMetadata("物料编码：{0} 启用批号管理，批号不能为空")]
        BARCODE_1001,
        /// <summary>
        /// 物料编码：{0} 启用保质期管理，生产日期不能为空
        /// </summary>
        [ErrorCodeItemMetadata("物料编码：{0} 启用保质期管理，生产日期不能为空")]
        BARCODE_1002,
        
        
        /// <summary>
        /// 属性名称：{0} 已绑定相同的编码规则
        /// </summary>
        [ErrorCodeItemMetadata("属性名称：{0} 已绑定相同的编码规则")]
        BARCODE_1003,
        
        /// <summary>
        /// 条码不能为空
        /// </summary>
        [ErrorCodeItemMetadata("条码不能为空")]
        BARCODE_1004,
        
        /// <summary>
        /// 没找到条码: {0}
        /// </summary>
        [ErrorCodeItemMetadata("没找到条码: {0}")]
        BARCODE_1005,
        /// <summary>
        /// 条码已在箱
        /// </summary>
        [ErrorCodeItemMetadata("条码已在箱")]
        BARCODE_1006,
        /// <summary>
        /// 条码已在其它箱: {0}
        /// </summary>
        [ErrorCodeItemMetadata("条码已在其它箱: {0}")]
        BARCODE_1007,
        
        /// <summary>
        /// 箱内没找到条码
        /// </summary>
        [ErrorCodeItemMetadata("箱内没找到条码")]
        BARCODE_1008,
        
    }
}

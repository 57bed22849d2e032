using Magicodes.ExporterAndImporter.Core;
using System.ComponentModel.DataAnnotations;
using Magicodes.ExporterAndImporter.Excel;

namespace Lanvirex.Application
{
    /// <summary>
    /// WMS系统初始化导入
    /// </summary>
    [ExcelImporter]
    public class StkAdjustmentInitDto
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        [ImporterHeader(Name = "物料编码")]
        [Required]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ImporterHeader(Name = "批号",Description = "物料启用批号管理则填写，否则置空")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [ImporterHeader(Name = "生产日期", Description = "物料启用保质期管理则填写，否则置空")]
        public DateTime? ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        [ImporterHeader(Name = "有效期至", Description = "物料启用保质期管理则填写，否则置空")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ImporterHeader(Name = "仓库编码")]
        [Required]
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 库区编码
        /// </summary>
        [ImporterHeader(Name = "库区编码")]
        [Required]
        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库位编码
        /// </summary>
        [ImporterHeader(Name = "库位编码")]
        [Required]
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ImporterHeader(Name = "数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ImporterHeader(Name = "单位编码", Description = "不填写则使用物料的默认单位进行导入")]
        public string UnitNumber { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        [ImporterHeader(Name = "货主编码")]
        [Required]
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 容器编码
        /// </summary>
        [ImporterHeader(Name = "容器编码")]
        public string ContainerNumber { get; set; }

        /// <summary>
        /// 辅助属性储存值
        /// </summary>
        [ImporterHeader(Name = "辅助属性储存值(Json)", Description = "物料启用辅助属性则填写，否则置空，格式如：{\"type1\":\"value1\",\"type2\":{\"number\":\"value2\"}}")]
        public string AuxPropValueStorageValue { get; set; }
    }
}

using Lanvirex.Core.Entity;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 打印空托盘
    /// </summary>
    public class BuildPalletEmptyInput
    {
        /// <summary>
        /// 标签类型
        /// </summary>
        public long CodeRuleId { get; set; }

        /// <summary>
        /// 包装数量 
        /// </summary>
        [Range(1, int.MaxValue)]
        public int PackageCount { get; set; }
    }

    /// <summary>
    /// 新建托盘 绑定标签
    /// </summary>
    public class BarPalletBuildInput
    {
        /// <summary>
        /// 标签类型
        /// </summary>
        public long CodeRuleId { get; set; }


        /// <summary>
        /// 标签ID
        /// </summary>
        public List<long> BarcodeIds { get; set; } = new List<long>();

        /// <summary>
        /// 包装数量 
        /// </summary>
        [Range(1, int.MaxValue)]
        public int QtyPerPackage { get; set; }

    }

    /// <summary>
    /// 更新打印次数
    /// </summary>
    public class BarPalletUpdatePrintedQtyInput
    {
        /// <summary>
        /// 包ID
        /// </summary>
        public List<long> PackageIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 包装作废
    /// </summary>
    public class BarPalletDisuseInput
    {
        /// <summary>
        /// 包ID
        /// </summary>
        public List<long> PackageIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 托盘标签 打印
    /// </summary>
    public class BarPalletPrintDataInput
    {
        /// <summary>
        /// 包ID
        /// </summary>
        public List<long> PackageIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// Looks up pallets from item label IDs; the list starts empty rather than null when the
    /// request leaves it out.
    /// </summary>
    public class GetPalletByBarcodeInput
    {
        /// <summary>
        /// Item label IDs whose pallets are looked up; an empty list is the default, never null.
        /// </summary>
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 反托盘 根据包装条码
    /// </summary>
    public class UnPalletInput
    {
        /// <summary>
        /// 操作类型ID
        /// </summary>
        public long OpTranId { get; set; }
        /// <summary>
        /// Item label IDs to unbind from their pallets; an empty list is the default, never null.
        /// </summary>
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// Looks up a pallet by the text of its own label rather than by the IDs of the item labels on
    /// it.
    /// </summary>
    public class GetPalletByPalletBarcodeInput
    {
        /// <summary>
        /// Barcode text of the pallet label itself, not a numeric ID.
        /// </summary>
        public string PalletBarcode { get; set; }
    }

    /// <summary>
    /// 绑定托盘标签
    /// </summary>
    public class BarPalletBindBarcodeInput
    {
        /// <summary>
        /// 托盘标签ID
        /// </summary>
        public long PackageId { get; set; }

        /// <summary>
        /// 明细标签集合ID
        /// </summary>
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 添加托盘操作日志Input
    /// </summary>
    public class AddPalletLogInput
    {
        /// <summary>
        /// 托盘标签
        /// </summary>
        public BarPallet Package { get; set; }
        /// <summary>
        /// 操作类型ID
        /// </summary>
        public long OpTranId { get; set; }
        /// <summary>
        /// Item label IDs recorded with the pallet operation in the log; an empty list is the
        /// default, never null.
        /// </summary>
        public List<long> BarcodeIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 打印空托盘限定数量
    /// </summary>
    public class BuildPalletEmptyLimitInput
    {
        /// <summary>
        /// Label type used when printing pallets that carry a quantity limit; it plays the same
        /// role as CodeRuleId on the unlimited empty-pallet request.
        /// </summary>
        public long CodeRuleId { get; set; }
    
        /// <summary>
        /// 包装数量
        /// </summary>
        public decimal QtyLimit { get; set; }
    
        /// <summary>
        /// 托盘个数
        /// </summary>
        [Range(1, int.MaxValue)]
        public int PackageCount { get; set; }
    
        /// <summary>
        /// 物料ID
        /// </summary>
        public string? MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string? BatchNo { get; set; }
    }
}

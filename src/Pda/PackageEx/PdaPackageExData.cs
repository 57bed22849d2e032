using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.PackageEx.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.PackageEx
{
    /// <summary>
    /// Session data for the carton-packing screen: the scanned barcodes, the target carton, and the
    /// mode.
    /// </summary>
    public class PdaPackageExData : IPdaData
    {
        /// <summary>
        /// 模块Key
        /// </summary>
        public string ModelKey { get; set; }

        /// <summary>
        /// 单据Id
        /// </summary>
        public long TranId { get; set; }

        /// <summary>
        /// 操作人Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 返回前端对象
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaPackageExShow();
        /// <summary>
        /// Always returns true, whatever barcodes or package are held.
        /// </summary>
        public bool IsEmptyData()
        {
            return true;  
        }

      

        /// <summary>
        /// 条码list
        /// </summary>
        public List<BdBarcode> Barcodes { get; set; } = new();

        /// <summary>
        /// 状态
        /// </summary>
        public PdaPackageExStatus Status { get; set; }

        /// <summary>
        /// 是否新码
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// 装箱数
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 载具码
        /// </summary>
        public BarPackage Package { get; set; }

        /// <summary>
        /// 是否已经提交
        /// </summary>
        public bool IsSubmit { get; set; }

        /// <summary>
        /// 单据数据
        /// </summary>
        public Dictionary<string, string> BillCells { get; } = new();
    }
}

using Admin.NET.Core;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud
{
    /// <summary>
    /// 装箱数据标签打印数据源对象
    /// </summary>
    public class ZfPackingDataInfo
    {
        /// <summary>
        /// 源单编码
        /// </summary>
        public string BillNo { get; set; }
        
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal SourceQty { get; set; }
        /// <summary>
        /// 箱数
        /// </summary>
        public int BoxQty { get; set; } 
        
        /// <summary>
        /// 组盘数量
        /// </summary>
        public int PalletQty { get; set; }
    
    }
}

using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Erp.Barcode
{
    /// <summary>
    /// 用于一对多的关联
    /// </summary>
    public class BarcodeRelationInfo
    {
        public BarBarcode Barcode { get; set; }
        /// <summary>
        /// item1 :包或箱条码Id
        /// item2 :打印数量
        /// </summary>
        public List<(BarBarcode, decimal)> BarcodeQtys { get; set; } = new();
    }

    /// <summary>
    /// 用于一对一的关联
    /// </summary>
    public class BarcodeRelationBillInfo
    {
        public string FuncKey { get; set; }

        public string SourceBillKey { get; set; }

        public string SourceBillId { get; set; }

        public string SourceBillEntryId { get; set; }

        /// <summary>
        /// 生码数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 来源单据行可打印数量
        /// </summary>
        public decimal? SourceQty { get; set; }
    }

    /// <summary>
    /// 箱包过量检测信息
    /// </summary>
    public class CheckPackageOverQtyInfo : CheckBarcodeOverQtyInfo
    {
        public string FuncKey { get; set; }
    }
}

using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Package.Data;

namespace Lanvirex.Application.Pda.PalletEx
{
    /// <summary>
    /// Screen payload for pallet loading, deriving from PdaShow so it can travel wherever a base
    /// show object is expected.
    /// </summary>
    public class PdaPalleteExShow : PdaShow
    {
        /// <summary>
        ///     当前托盘 托盘状态
        /// </summary>
        public string Status { get; set; }

        public bool IsNew { get; set; }

        /// <summary>
        ///     容器扫描条码 混装数量
        /// </summary>
        public decimal BarcodeCount { get; set; }


        /// <summary>
        ///     容器扫描条码 数量
        /// </summary>
        public decimal BarcodeCountQty { get; set; }

        /// <summary>
        ///     装箱单号
        /// </summary>
        public string PackageNo { get; set; }

        /// <summary>
        ///     扫描条码
        /// </summary>
        public List<PdaPackageData.PdaPackageDataBarcodeInfo> Barcodes { get; set; } = new();

        /// <summary>
        /// Unlike the two barcode counts above, this total has no documented meaning here and is
        /// left for the caller to fill.
        /// </summary>
        public decimal PalleteSumCount { get; set; }

        /// <summary>
        ///     绑定清单
        /// </summary>
        public Dictionary<string, string> BillCells { get; } = new();
    }
}

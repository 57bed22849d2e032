namespace Lanvirex.Application.Service.Pda.BdContainerEx
{
    /// <summary>
    /// 包装箱管理
    /// </summary>
    public class PdaBdContainerExShow : Application.Pda.Base.PdaShow
    {
        /// <summary>
        /// 货箱状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 新箱号标记
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// 箱号
        /// </summary>
        public string PackageNo { get; set; }

        /// <summary>
        /// 条码扫描结果
        /// </summary>
        public List<Lanvirex.Application.Service.Pda.BdContainerEx.Dto.PdaBdContainerDataBarcodeInfo> Barcodes { get; set; } = [];

        /// <summary>
        /// Get-only and created empty, so callers add cells to this dictionary and never replace
        /// it; it is never null.
        /// </summary>
        public Dictionary<string, string> BillCells { get; } = new Dictionary<string, string>();
    }
}

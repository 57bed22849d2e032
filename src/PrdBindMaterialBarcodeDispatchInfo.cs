namespace Lanvirex.Application
{
    /// <summary>
    /// 原材料分析返回模型
    /// </summary>
    public class PrdBindMaterialBarcodeDispatchInfo : PrdOperReportDeskDispatchInfo
    {
        /// <summary>
        /// 是否绑原材料条码
        /// </summary>
        public bool? IsBindRawMaterialBarcode { get; set; }
    }
}

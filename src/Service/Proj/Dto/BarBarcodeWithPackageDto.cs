namespace Lanvirex.Application.Service.Proj.Dto
{
    /// <summary>
    /// 用于工艺条码流程打印PackageBarcode条码
    /// </summary>
    public class BarBarcodeWithPackageDto : Core.Entity.BarBarcode
    {
        /// <summary>
        /// 包装标记条码
        /// </summary>
        public string? PackageBarcode { get; set; }
    }
}

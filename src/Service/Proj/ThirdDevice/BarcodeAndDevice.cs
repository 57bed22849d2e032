namespace Lanvirex.Application.Service.Proj.ThirdDevice
{
    /// <summary>
    /// 检测条码与设备是否匹配
    /// </summary>
    public class BarcodeAndDevice
    {
        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string Device { get; set; }
    }

    
}

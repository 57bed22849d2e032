namespace Lanvirex.Application.Service.Proj.ThirdDevice
{
    /// <summary>
    /// 上传设备数据
    /// </summary>
    public class DeviceData
    {
        /// <summary>
        /// 条码
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string Device { get; set; }

        /// <summary>
        /// 设备数据是否检验通过
        /// </summary>
        public bool IsSuccess { get; set; }


        /// <summary>
        /// 设备上传的生产数据
        /// </summary>
        public string Data { get; set; }
    }
}

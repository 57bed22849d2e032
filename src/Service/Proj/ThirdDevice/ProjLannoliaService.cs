/*
 * Provides dynamic API endpoints for a third-party device. The barcode-and-device check always
 * answers CheckStatus.OK without looking at its input, and the upload endpoint completes without
 * using the data it receives. Neither method reads the stored service provider.
 */
using System;
using System.Threading.Tasks;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application.Service.Proj.ThirdDevice
{
    /// <summary>
    /// 耐世特的第三方设备
    /// </summary>
    [ApiDescriptionSettings("耐世特对接设备服务", Order = 95, Name = "ProjLannolia")]
    public class ProjLannoliaService : IDynamicApiController
    {
        /// <summary>
        /// 服务对象
        /// </summary>
        private IServiceProvider ServiceProvider { get; set; }

        public ProjLannoliaService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }



        /// <summary>
        /// 检测条码与设备是否匹配
        /// </summary>
        /// <param name="barcodeAndDevice"></param>
        /// <returns></returns>
        [HttpPost("checkBarcodeAndDevice")]
        public Task<CheckStatus> CheckBarcodeAndDevice(BarcodeAndDevice barcodeAndDevice)
        {

            // 控制服务器过来的检验状态为通过。
            return Task.FromResult(CheckStatus.OK);
        }

        /// <summary>
        /// 上传设备数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("uploadDeviceData")]
        public Task UploadDeviceData(DeviceData data)
        {
            // Returns an already completed task, so the caller gets an immediate success and
            // nothing is stored.
            return Task.CompletedTask;
        }
    }   
}

/*
 * Serves a dynamic API whose getPdaUrl endpoint answers anonymous GET requests with monitoring
 * suppressed. It builds its reply from two entries read out of system configuration through
 * SysConfigService.
 */
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using Lanvirex.Application.Sys.SysInfo.Dto;
using System;
using System.Threading.Tasks;

namespace Lanvirex.Application.Sys.SysInfo
{
    [ApiDescriptionSettings(Order = 100)]
    public class SysInfoService : IDynamicApiController
    {
        private readonly SysConfigService _configService;
         
        public SysInfoService(SysConfigService configService)
        {
            _configService = configService;
        }

        #region PDAURL
        [SuppressMonitor]
        [HttpGet("getPdaUrl")]
        [AllowAnonymous]
        public async Task<PdaUrlOutput> GetPdaUrl()
        {
            // The two config codes are awaited one after the other, and each value is placed in
            // the output as the config service returns it.
            PdaUrlOutput output = new PdaUrlOutput()
            {
                ApkUrl= await _configService.GetConfigValueByCode<string>("lanvirex_apk_url"),
                PdaServerUrl = await _configService.GetConfigValueByCode<string>("lanvirex_pda_server_url"),
            }; 
            return output;
        }
        #endregion        
 
    }
}

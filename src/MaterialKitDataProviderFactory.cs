/*
 * Chooses the material kit data provider at run time from the system setting
 * "prd_material_kit_data_source". "Local" maps to the local database provider and "K3Cloud" maps
 * to the K3Cloud provider. Any other value, including a missing one, throws NotSupportedException.
 */
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application;

/// <summary>
/// 物料齐套数据提供器工厂
/// </summary>
public class MaterialKitDataProviderFactory : ITransient, IPrivateDependency
{
    private readonly IServiceProvider _serviceProvider;
    private readonly SysConfigService _sysConfigService;
    public MaterialKitDataProviderFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        // The config service is resolved once, when the factory is built, and then reused by every
        // GetDataProvider call.
        _sysConfigService = _serviceProvider.GetService<SysConfigService>();
    }

    /// <summary>
    /// 获取物料齐套数据提供器
    /// </summary>
    public IMaterialKitDataProvider GetDataProvider()
    {
        // 获取系统配置
        var sourceType = _sysConfigService.GetConfigValueByCode<string>("prd_material_kit_data_source").GetAwaiter().GetResult();
        // The setting is read again on every call and waited on synchronously, so a changed value
        // takes effect without a restart.
        switch (sourceType)
        {
            case "Local":
                return _serviceProvider.GetService<LocalMaterialKitDataProvider>();
            case "K3Cloud":
                return _serviceProvider.GetService<K3CloudMaterialKitDataProvider>();
            default:
                // A setting that is not found reaches this branch, and the error message shows the
                // value that was read.
                throw new NotSupportedException($"不支持的物料齐套数据来源: {sourceType}");
        }
    }
}

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// 外部系统编码：同步服务命名 "EsType:SettingNumber" 中的 EsType
/// </summary>
public enum ExternalSystemCode
{
    /// <summary>金蝶云星空</summary>
    K3Cloud,
    /// <summary>金蝶 K3 WISE</summary>
    K3Wise,
    /// <summary>NetSuite</summary>
    NS,
}

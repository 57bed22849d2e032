using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// Query filter for the machine interface log page; every field is optional and a null leaves that
/// condition unused. The time fields come in Begin/End pairs forming a range.
/// </summary>
public class EngProductionMachineInterfaceLogInput : BasePageInput
{
    /// <summary>
    /// 接口名称
    /// </summary>
    public string? InterfaceName { get; set; }
    /// <summary>
    /// 请求时间
    /// </summary>
    public DateTime? RequestTimeBegin { get; set; }
    /// <summary>
    /// 请求时间
    /// </summary>
    public DateTime? RequestTimeEnd { get; set; }
    /// <summary>
    /// 响应时间
    /// </summary>
    public DateTime? ResponseTimeBegin { get; set; }
    /// <summary>
    /// 响应时间
    /// </summary>
    public DateTime? ResponseTimeEnd { get; set; }
    /// <summary>
    /// access_token（密文存储/后四位）
    /// </summary>
    public string? AccessToken { get; set; }
    /// <summary>
    /// request_from
    /// </summary>
    public string? RequestFrom { get; set; }
    /// <summary>
    /// SN
    /// </summary>
    public string? Sn { get; set; }
    /// <summary>
    /// result
    /// </summary>
    public string? Result { get; set; }
    /// <summary>
    /// 返回码（如 0/1 或 ok/error）
    /// </summary>
    public string? ResponseCode { get; set; }
    /// <summary>
    /// 客户端IP（如 X-Forwarded-For 首个IP或 RemoteIpAddress）
    /// </summary>
    public string? ClientIp { get; set; }
    /// <summary>
    /// 是否成功（根据返回码/响应判断）
    /// </summary>
    public bool? IsSuccess { get; set; }
    /// <summary>
    /// 异常摘要（如有）
    /// </summary>
    public string? ErrorMessage { get; set; }
}

/// <summary>
/// Row shape for list and export. Id is hidden in the export, and both times are written as
/// yyyy-MM-dd HH:mm:ss; a null ResponseTime stays blank.
/// </summary>
public class EngProductionMachineInterfaceLogOutput
{
    /// <summary>
    /// 主键Id
    /// </summary>
    [ExporterHeader(DisplayName = "主键Id", IsIgnore = true)]
    public long Id { get; set; }
    /// <summary>
    /// 接口名称
    /// </summary>
    [ExporterHeader(DisplayName = "接口名称")]
    public string InterfaceName { get; set; } = null!;

    /// <summary>
    /// 请求时间
    /// </summary>
    [ExporterHeader(DisplayName = "请求时间", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
    public DateTime RequestTime { get; set; }

    /// <summary>
    /// 响应时间
    /// </summary>
    [ExporterHeader(DisplayName = "响应时间", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
    public DateTime? ResponseTime { get; set; }

    /// <summary>
    /// 耗时（毫秒）
    /// </summary>
    [ExporterHeader(DisplayName = "耗时（毫秒）")]
    public int ElapsedMs { get; set; }
    /// <summary>
    /// access_token（密文存储/后四位）
    /// </summary>
    [ExporterHeader(DisplayName = "access_token")]
    public string AccessToken { get; set; } = null!;

    /// <summary>
    /// 设备编码
    /// </summary>
    [ExporterHeader(DisplayName = "设备编码")]
    public string EquipmentNumber { get; set; } = null!;

    /// <summary>
    /// 设备名称
    /// </summary>
    [ExporterHeader(DisplayName = "设备名称")]
    public string EquipmentName { get; set; } = null!;

    /// <summary>
    /// request_from
    /// </summary>
    [ExporterHeader(DisplayName = "request_from")]
    public string RequestFrom { get; set; } = null!;

    /// <summary>
    /// SN
    /// </summary>
    [ExporterHeader(DisplayName = "请求SN")]
    public string Sn { get; set; } = null!;

    /// <summary>
    /// result
    /// </summary>
    [ExporterHeader(DisplayName = "请求结果值")]
    public string Result { get; set; } = null!;

    /// <summary>
    /// 返回码（如 0/1 或 ok/error）
    /// </summary>
    [ExporterHeader(DisplayName = "返回码")]
    public string? ResponseCode { get; set; }

    /// <summary>
    /// 请求体原文
    /// </summary>
    [ExporterHeader(DisplayName = "请求体原文")]
    public string RequestBody { get; set; } = null!;

    /// <summary>
    /// 客户端IP（如 X-Forwarded-For 首个IP或 RemoteIpAddress）
    /// </summary>
    [ExporterHeader(DisplayName = "客户端IP")]
    public string ClientIp { get; set; } = null!;

    /// <summary>
    /// 是否成功（根据返回码/响应判断）
    /// </summary>
    [ExporterHeader(DisplayName = "是否成功")]
    public bool IsSuccess { get; set; }

    /// <summary>
    /// 异常摘要（如有）
    /// </summary>
    [ExporterHeader(DisplayName = "异常信息")]
    public string? ErrorMessage { get; set; }
}

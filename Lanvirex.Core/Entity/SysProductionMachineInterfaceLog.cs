/*
 * Stores one row per logged machine interface call, covering request, response, timing, outcome
 * and any error text.
 */
using Admin.NET.Core;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>生产机台接口日志：机台每次调用接口的请求、应答与耗时</summary>
[SugarTable(null, "生产机台接口日志")]
public class SysProductionMachineInterfaceLog : EntityBaseId
{
    [SugarColumn(ColumnDescription = "接口名称", Length = 64, IsNullable = true)]
    public string InterfaceName { get; set; }

    /// <summary>
    /// RequestTime is required but ResponseTime is nullable, so a row can exist without a response
    /// time.
    /// </summary>
    [SugarColumn(ColumnDescription = "请求时间")]
    public DateTime RequestTime { get; set; }

    [SugarColumn(ColumnDescription = "访问令牌", Length = 128, IsNullable = true)]
    public string AccessToken { get; set; }

    [SugarColumn(ColumnDescription = "请求来源", Length = 128, IsNullable = true)]
    public string RequestFrom { get; set; }

    [SugarColumn(ColumnDescription = "条码", Length = 128, IsNullable = true)]
    public string Sn { get; set; }

    [SugarColumn(ColumnDescription = "结果", Length = 64, IsNullable = true)]
    public string Result { get; set; }

    [SugarColumn(ColumnDescription = "请求内容", ColumnDataType = "text", IsNullable = true)]
    public string RequestBody { get; set; }

    [SugarColumn(ColumnDescription = "客户端IP", Length = 64, IsNullable = true)]
    public string ClientIp { get; set; }

    [SugarColumn(ColumnDescription = "应答时间", IsNullable = true)]
    public DateTime? ResponseTime { get; set; }

    /// <summary>
    /// Elapsed time is kept as whole milliseconds in an int, apart from the two timestamps.
    /// </summary>
    [SugarColumn(ColumnDescription = "耗时(毫秒)")]
    public int ElapsedMs { get; set; }

    [SugarColumn(ColumnDescription = "应答编码", Length = 32, IsNullable = true)]
    public string ResponseCode { get; set; }

    /// <summary>
    /// A plain flag; nothing in this class ties it to ResponseCode or ErrorMessage.
    /// </summary>
    [SugarColumn(ColumnDescription = "是否成功")]
    public bool IsSuccess { get; set; }

    [SugarColumn(ColumnDescription = "错误信息", ColumnDataType = "text", IsNullable = true)]
    public string? ErrorMessage { get; set; }
}

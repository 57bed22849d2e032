using Lanvirex.Application.Pda.Enum;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.SplitBarcode.Dto;

/// <summary>
/// Printer settings for split labels; this type has the same shape as the one in the colour-box Dto
/// namespace.
/// </summary>
public class PdaPrintInfo
{
    public PdaPrintType PrintType { get; set; }

    /// <summary>
    /// 打印服务名称
    /// </summary>
    public string PrintServiceName { get; set; }

    /// <summary>
    /// 打印机名称
    /// </summary>
    public string PrintName { get; set; }

    /// <summary>
    /// 标签纸的dpi
    /// </summary>
    public int? Dpi { get; set; }

    /// <summary>
    /// 打印机协议
    /// </summary>
    public string Agreement { get; set; }

    /// <summary>
    /// 打印模板
    /// </summary>
    public List<string> PrintTemplates { get; set; }
}

/*
 * Pairs a string key with a BarBarcode entity for splitting; nullable annotations are disabled
 * here.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
#nullable disable

/// <summary>
/// 拆包条码
/// </summary>
public class PdaSplitBarcode
{
    public string Key { get; set; }
    public BarBarcode Barcode { get; set; }
}

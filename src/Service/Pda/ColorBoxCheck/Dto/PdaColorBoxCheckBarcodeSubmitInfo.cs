/*
 * Carries the list of print template strings sent when a color-box check is submitted.
 */
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.ColorBoxCheck.Dto;

public class PdaColorBoxCheckBarcodeSubmitInfo
{
    /// <summary>
    /// 拆分明细
    /// </summary>
    public List<string> PrintTemplates { get; set; }
}

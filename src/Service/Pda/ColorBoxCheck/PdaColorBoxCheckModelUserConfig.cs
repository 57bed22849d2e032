/*
 * Stores a user's color-box settings as a list of template entries, using the split-barcode type;
 * the list starts empty, not null.
 */
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.SplitBarcode;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.ColorBoxCheck;

public class PdaColorBoxCheckModelUserConfig : IModelUserConfig
{
    public List<PdaSplitTemplateInfo> TemplateInfos { get; set; } = new List<PdaSplitTemplateInfo>();
}

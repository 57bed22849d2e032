/*
 * Per-user setting for this bill model, holding one DPI value.
 */
using Lanvirex.Application.Service.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class PdaCloudPrdMo_PrdMORPTBillModelUserConfig: IModelUserConfig
{
    /// <summary>
    /// Plain text; nothing here validates it.
    /// </summary>
    public string Dpi  { get; set; }
}

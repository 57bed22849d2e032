/*
 * Request data carrying a model key and a PDA transaction id.
 */
namespace Lanvirex.Application.Pda.Package.Dto;

public class PdaPackageServiceSubmitInput
{
    public string Key { get; set; }
    
    /// <summary>
    /// Pda编号
    /// </summary>
    public long TranId { get; set; }
}

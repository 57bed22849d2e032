namespace Lanvirex.Application.Pda.Package.Dto;

/// <summary>
/// Identifies one scanned item to remove from a screen session; Key selects the model.
/// </summary>
public class PdaPackageServiceDeleteBarcodeInput
{
    public string Key { get; set; }
    
    /// <summary>
    /// Pda编号
    /// </summary>
    public long TranId { get; set; }
    
    /// <summary>
    /// 条码Id
    /// </summary>
    public long BarcodeId { get; set; }
}

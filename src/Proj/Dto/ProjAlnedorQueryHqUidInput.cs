namespace Lanvirex.Application.Proj.Dto;

/// <summary>
/// Request for a batch of new HQUID codes: the type says main or carton code, and the number says
/// how many.
/// </summary>
public class ProjAlnedorQueryHqUidInput
{
    /// <summary>
    /// 主/箱码 M:主码  C:箱码
    /// </summary>
    public string BarcodeType { get; set; }
    
    /// <summary>
    /// 需求HQUID个数
    /// </summary>
    public int BarcodeNumber { get; set; }
}

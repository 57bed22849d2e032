/*
 * Request body for a delete, naming a model key, a transaction id, and the data and value keys to
 * remove.
 */
namespace Lanvirex.Application.Pda.Proxy.Dto;

/// <summary>
/// 删除数据到单据
/// </summary>
public class PdaApiDeleteDataInput
{
    public string Key { get; set; }

    public long TranId { get; set; }
    public string DataKey { get; set; }

    public string ValueKey { get; set; }
}

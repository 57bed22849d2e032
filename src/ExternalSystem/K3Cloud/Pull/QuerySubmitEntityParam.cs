/*
 * Carries a single string, FEntryID, for an entry in query results.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 查询结果中分录的字段名（拉取服务按其名称取值）
/// </summary>
public class QuerySubmitEntityParam
{
    public string FEntryID { get; set; }
}

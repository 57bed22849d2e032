namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public static class QuerySubmitEntityParam
{
    public static string FEntryID { get; set; }
}

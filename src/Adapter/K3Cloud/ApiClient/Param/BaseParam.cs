namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;

public class BaseParam
{
    public string ToJson() => throw new NotImplementedException();
}

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

public class WebApiClientBase
{
    public WebApiClientBase(LoginInfo loginInfo) { }
    protected void AutoLogin(Action arg1) => throw new NotImplementedException();
    protected bool IsPublicCloud { get; set; }
    protected void ApiCall(Action arg1) => throw new NotImplementedException();
    protected string WebApiClient { get; set; }
}

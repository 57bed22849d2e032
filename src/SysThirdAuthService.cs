namespace Lanvirex.Application;

public static class SysThirdAuthService
{
    public static object GetMessageForSign(SysThirdLoginData thirdLoginData) => throw new NotImplementedException();
    public static string SignData(object secretKey, object message) => throw new NotImplementedException();
}

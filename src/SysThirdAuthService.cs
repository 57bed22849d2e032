using System.Security.Cryptography;

namespace Lanvirex.Application;

/// <summary>Signing of third-party sign-in data (SysThirdLoginData): HMAC-SHA256 with the application's secret.</summary>
public static class SysThirdAuthService
{
    /// <summary>The signed text: AppKey, UserAccount and Timestamp joined with '&amp;'.</summary>
    public static byte[] GetMessageForSign(SysThirdLoginData thirdLoginData) =>
        Encoding.UTF8.GetBytes($"{thirdLoginData.AppKey}&{thirdLoginData.UserAccount}&{thirdLoginData.Timestamp}");

    /// <summary>The HMAC-SHA256 of the message, as Base64.</summary>
    public static string SignData(byte[] secretKey, byte[] message) => Convert.ToBase64String(HMACSHA256.HashData(secretKey, message));
}

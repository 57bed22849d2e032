/*
 * Login payload holding an app key, a user account, a timestamp and a signature. GetThirdLoginData
 * fills it with a UTC Unix-seconds timestamp, signs it and returns it as hex-encoded JSON.
 */
using Admin.NET.Core;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Furion.JsonSerialization;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.Extensions.Primitives;
using System.Text.Encodings.Web;
using Admin.NET.Core.Service;


namespace Lanvirex.Application
{
    public class SysThirdLoginData
    {
        public string? AppKey { get; set; }
        public string? UserAccount { get; set; }
        public long Timestamp { get; set; } //时间戳，标准时间戳
        public string? Sign { get; set; }
    }
}

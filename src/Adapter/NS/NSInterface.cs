/*
 * Sends signed GET and POST requests to the configured NS endpoint using OAuth 1.0 with
 * HMAC-SHA256. Every call builds a fresh timestamp and nonce and merges them with the caller's
 * query parameters. It signs the method, the base URL and the sorted parameters with the consumer
 * and token secrets, then puts the OAuth values and the signature into the Authorization header,
 * with the query pairs added to the URL. For POST, flat rows with keys prefixed "items." are
 * folded into one object holding an items array, and number-like strings become numbers before
 * JSON serialization.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Security.Cryptography;
using System.Text;

namespace Lanvirex.Application.Adapter.NS;

/// <summary>
/// NS 接口类
/// 提供 NS OAuth 1.0 认证和数据请求功能
/// </summary>
public class NSInterface : ITransient, IPrivateDependency
{
    private ILogger<NSInterface> Logger { get; }
    /// <summary>
    /// Taken from IOptions.Value once in the constructor; the read-through properties below all
    /// read this single snapshot.
    /// </summary>
    private NSOptions Options { get; }

    // 从配置中读取的 NS 配置属性（用于 OAuth 签名）
    private string realm => Options.Realm;
    /// <summary>
    /// Consumer key and token id go into the header in clear form, while the two secrets are used
    /// only to build the HMAC key in GenerateSignature.
    /// </summary>
    private string consumerKey => Options.ConsumerKey;
    private string consumerSecret => Options.ConsumerSecret;
    private string tokenId => Options.TokenId;
    private string tokenSecret => Options.TokenSecret;
    /// <summary>
    /// NS API 基础 URL
    /// </summary>
    private string baseUrl => Options.BaseUrl;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="logger">日志记录器</param>
    /// <param name="options">NS 配置选项</param>
    public NSInterface(ILogger<NSInterface> logger, IOptions<NSOptions> options)
    {
        Logger = logger;
        Options = options.Value;

        // 验证必要的配置是否存在
        if (string.IsNullOrEmpty(Options.BaseUrl))
        {
            // The checks run in order and the first null or empty value throws, so creating the
            // service fails until every setting is filled in.
            throw new InvalidOperationException("NS BaseUrl 配置不能为空，请检查 NS.json 配置文件");
        }
        if (string.IsNullOrEmpty(Options.Realm))
        {
            throw new InvalidOperationException("NS Realm 配置不能为空，请检查 NS.json 配置文件");
        }
        if (string.IsNullOrEmpty(Options.ConsumerKey))
        {
            throw new InvalidOperationException("NS ConsumerKey 配置不能为空，请检查 NS.json 配置文件");
        }
        if (string.IsNullOrEmpty(Options.ConsumerSecret))
        {
            throw new InvalidOperationException("NS ConsumerSecret 配置不能为空，请检查 NS.json 配置文件");
        }
        if (string.IsNullOrEmpty(Options.TokenId))
        {
            throw new InvalidOperationException("NS TokenId 配置不能为空，请检查 NS.json 配置文件");
        }
        if (string.IsNullOrEmpty(Options.TokenSecret))
        {
            throw new InvalidOperationException("NS TokenSecret 配置不能为空，请检查 NS.json 配置文件");
        }
    }

    /// <summary>
    /// 向 NS 发送 GET 请求并获取数据
    /// </summary>
    /// <param name="queryParams">查询参数</param>
    /// <returns>返回响应内容</returns>
    public async Task<string> GetData(Dictionary<string, string> queryParams)
    {
        // This string goes into the signature base string, so it must match the HttpMethod.Get
        // used to build the request below, or the server will compute a different signature.
        string httpMethod = "GET";

        // 生成 OAuth 相关的参数
        string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        // The default of 32 random bytes gives 64 uppercase hex characters.
        string nonce = GenerateNonce();

        // 构建 OAuth 参数集合
        var oauthParameters = new Dictionary<string, string>
        {
            { "oauth_consumer_key", consumerKey },
            { "oauth_token", tokenId },
            { "oauth_signature_method", "HMAC-SHA256" },
            { "oauth_timestamp", timestamp },
            { "oauth_nonce", nonce },
            { "oauth_version", "1.0" }
        };

        // 将查询参数合并到 OAuth 参数中
        var allParameters = new Dictionary<string, string>(queryParams);
        foreach (var param in oauthParameters)
        {
            // The indexer lets an OAuth value overwrite a caller key of the same name, and working
            // on a copy leaves queryParams holding only the caller's pairs for the URL.
            allParameters[param.Key] = param.Value;
        }

        // 生成签名
        string signature = GenerateSignature(httpMethod, baseUrl, allParameters);

        // The header carries only the OAuth values and realm; realm is not part of the signed
        // parameter set.
        string authorizationHeader = BuildAuthorizationHeader(realm, oauthParameters, signature);

        // 构建完整的 URL
        string queryString = string.Join("&", queryParams.Select(kv => UrlEncode(kv.Key) + "=" + UrlEncode(kv.Value)));
        // The signature covers baseUrl without a query plus these same pairs, and both use the
        // same UrlEncode, so the signed set matches what is sent.
        var url = $"{baseUrl}?{queryString}";

        // A client is created and disposed on each call.
        using var client = new HttpClient();
        var request = new HttpRequestMessage(HttpMethod.Get, url);

        // 设置 Authorization 请求头
        request.Headers.Add("Authorization", authorizationHeader);
        request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        // The body is empty and is not part of the signature; only the content type is set.
        request.Content = new StringContent(string.Empty);
        request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

        var response = await client.SendAsync(request);
        // The body is read whatever the status code is, so error responses come back to the caller
        // as plain text.
        var responseContent = await response.Content.ReadAsStringAsync();

        return responseContent;
    }

    /// <summary>
    /// 向 NS 发送 POST 请求并推送数据
    /// </summary>
    /// <param name="queryParams">查询参数</param>
    /// <param name="data">要推送的数据</param>
    /// <returns>返回响应内容</returns>
    public async Task<string> PostData(Dictionary<string, string> queryParams, List<Dictionary<string, object>> data)
    {
        // Signed as POST below, so it must stay in step with HttpMethod.Post.
        string httpMethod = "POST";

        // 生成 OAuth 相关的参数
        string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        string nonce = GenerateNonce();

        // 构建 OAuth 参数集合
        var oauthParameters = new Dictionary<string, string>
        {
            { "oauth_consumer_key", consumerKey },
            { "oauth_token", tokenId },
            { "oauth_signature_method", "HMAC-SHA256" },
            { "oauth_timestamp", timestamp },
            { "oauth_nonce", nonce },
            { "oauth_version", "1.0" }
        };

        // 将查询参数合并到 OAuth 参数中
        var allParameters = new Dictionary<string, string>(queryParams);
        foreach (var param in oauthParameters)
        {
            // Same merge as in GetData: OAuth keys win over query keys of the same name.
            allParameters[param.Key] = param.Value;
        }

        // 生成签名
        string signature = GenerateSignature(httpMethod, baseUrl, allParameters);

        string authorizationHeader = BuildAuthorizationHeader(realm, oauthParameters, signature);

        // 构建完整的 URL
        string queryString = string.Join("&", queryParams.Select(kv => UrlEncode(kv.Key) + "=" + UrlEncode(kv.Value)));
        var url = $"{baseUrl}?{queryString}";
        


        using var client = new HttpClient();
        var request = new HttpRequestMessage(HttpMethod.Post, url);

        // 设置 Authorization 请求头
        request.Headers.Add("Authorization", authorizationHeader);
        request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

        // 转换数据格式：将扁平化格式转换为 items 数组格式
        var convertedData = ConvertDataFormat(data);

        // 序列化时不转义非 ASCII 字符（如中文字符）
        var jsonOptions = new System.Text.Json.JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = false
        };
        var jsonContent = System.Text.Json.JsonSerializer.Serialize(convertedData, jsonOptions);

        request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

        var response = await client.SendAsync(request);
        var responseContent = await response.Content.ReadAsStringAsync();

        return responseContent;
    }

    /// <summary>
    /// 生成 Nonce
    /// </summary>
    /// <param name="byteLength">字节长度，默认32字节（64个十六进制字符）</param>
    /// <returns></returns>
    public static string GenerateNonce(int byteLength = 32)
    {
        var nonceBytes = new byte[byteLength];
        using (var rng = RandomNumberGenerator.Create())
        {
            // A cryptographic generator is used, so nonces are hard to predict; a byteLength of 0
            // gives an empty string.
            rng.GetBytes(nonceBytes);
        }
        return Convert.ToHexString(nonceBytes);
    }

    /// <summary>
    /// 生成 OAuth 1.0 签名
    /// </summary>
    /// <param name="method">HTTP 方法 (GET, POST 等)</param>
    /// <param name="baseUrl">请求的基础 URL (不包含查询参数)</param>
    /// <param name="parameters">所有请求参数 (包括 URL 查询参数和 OAuth 参数)</param>
    /// <returns>返回 Base64 编码的签名</returns>
    private string GenerateSignature(string method, string baseUrl, Dictionary<string, string> parameters)
    {
        // 1. 参数排序和编码
        var sortedParams = parameters
            .Select(kv => new KeyValuePair<string, string>(UrlEncode(kv.Key), UrlEncode(kv.Value)))
            .OrderBy(kv => kv.Key, StringComparer.Ordinal)
            .Select(kv => $"{kv.Key}={kv.Value}");

        // Keys and values are escaped before sorting, and the ordinal sort places uppercase before
        // lowercase, e.g. "Zeta" sorts before "alpha".
        string parameterString = string.Join("&", sortedParams);

        // 2. 构建签名基础字符串
        string signatureBaseString = $"{method.ToUpper()}&{UrlEncode(baseUrl)}&{UrlEncode(parameterString)}";

        // 3. 构建签名密钥
        var encoding = new ASCIIEncoding();
        // After escaping, the base string holds only ASCII characters, so ASCII encoding loses
        // nothing here.
        byte[] textBytes = encoding.GetBytes(signatureBaseString);
        // The two secrets are joined with "&" without being escaped; an empty token secret still
        // leaves the trailing "&".
        var signingKey = consumerSecret + "&" + tokenSecret;

        // 4. 计算签名
        using (var hmacSha256 = new HMACSHA256(encoding.GetBytes(signingKey)))
        {
            byte[] signatureBytes = hmacSha256.ComputeHash(textBytes);
            // Base64 output can contain "+", "/" and "=", which BuildAuthorizationHeader escapes.
            return Convert.ToBase64String(signatureBytes);
        }
    }

    /// <summary>
    /// 构建 OAuth Authorization Header
    /// </summary>
    /// <param name="realm">领域</param>
    /// <param name="oauthParams">OAuth 参数</param>
    /// <param name="signature">签名</param>
    /// <returns></returns>
    private string BuildAuthorizationHeader(string realm, Dictionary<string, string> oauthParams, string signature)
    {
        // Realm is quoted as-is without escaping, unlike the OAuth values.
        var headerParts = new List<string> { $"realm=\"{realm}\"" };

        // 添加所有 OAuth 参数
        foreach (var param in oauthParams)
        {
            // Parameters appear in dictionary insertion order, e.g. OAuth
            // realm="R",oauth_consumer_key="K",...,oauth_signature="S" with commas and no spaces.
            headerParts.Add($"{param.Key}=\"{UrlEncode(param.Value)}\"");
        }

        // 添加签名
        headerParts.Add($"oauth_signature=\"{UrlEncode(signature)}\"");

        return "OAuth " + string.Join(",", headerParts);
    }

    /// <summary>
    /// URL 编码
    /// </summary>
    /// <param name="value">待编码的字符串</param>
    /// <returns></returns>
    private static string UrlEncode(string value)
    {
        // Null and empty both map to empty, so a null value is signed and sent as "key=".
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        // Escapes all characters except letters, digits and - . _ ~, which matches the
        // percent-encoding OAuth 1.0 expects.
        return Uri.EscapeDataString(value);
    }

    /// <summary>
    /// 转换数据格式：将扁平化的单个对象数组转换为 items 数组格式
    /// 例如：[{ "dataType": "100", "items.approveStatus": "A" }] 
    /// 转换为：[{ "dataType": "100", "items": [{ "approveStatus": "A" }] }]
    /// </summary>
    private static List<Dictionary<string, object>> ConvertDataFormat(List<Dictionary<string, object>> data)
    {
        // Null or empty input is returned as given, so an empty list serializes as [].
        if (data == null || data.Count == 0)
            return data;

        // 如果已经包含 items 键，直接返回
        if (data.Count == 1 && data[0].ContainsKey("items"))
            return data;

        // 转换扁平化格式为 items 数组格式
        var result = new Dictionary<string, object>();
        var items = new List<Dictionary<string, object>>();
        // For top-level keys the first row wins: [{dataType:"100", items.a:"A"}, {dataType:"200",
        // items.a:"B"}] becomes one object {dataType:100, items:[{a:"A"},{a:"B"}]}.
        var addedTopLevelKeys = new HashSet<string>();

        foreach (var dict in data)
        {
            var itemDict = new Dictionary<string, object>();
            
            foreach (var kv in dict)
            {
                var key = kv.Key;
                // 尝试转换字符串值为数字
                var value = TryConvertToNumber(kv.Value);

                if (key.StartsWith("items."))
                {
                    // 提取 items 内的字段
                    var itemKey = key.Substring(6); // 去掉 "items." 前缀
                    // Substring(6) removes the six characters of "items.", so
                    // "items.approveStatus" becomes "approveStatus".
                    itemDict[itemKey] = value;
                }
                else
                {
                    // 第一层字段，使用来自第一个对象的值（避免重复）
                    if (!addedTopLevelKeys.Contains(key))
                    {
                        result[key] = value;
                        addedTopLevelKeys.Add(key);
                    }
                }
            }

            // A row with no "items." keys adds no item, but its top-level keys are still recorded.
            if (itemDict.Count > 0)
            {
                items.Add(itemDict);
            }
        }

        if (items.Count > 0)
        {
            // This overwrites any top-level "items" value taken from a row, and it is skipped when
            // no row had item fields.
            result["items"] = items;
        }

        // The result always has exactly one object, whatever number of rows came in.
        return new List<Dictionary<string, object>> { result };
    }

    /// <summary>
    /// 转换 items 格式：遇到 line 字段时开始新的 item
    /// 例如：items: [{ "matchItemCode": "88", ... }, { "matchItemCode": "888", ... }]
    /// 转换为：items: [{ "matchItemCode": "88", ... }, { "matchItemCode": "888", ... }]
    /// （保持为数组格式，但确保格式正确）
    /// </summary>
    private static List<Dictionary<string, object>> ConvertItemsFormat(List<Dictionary<string, object>> items)
    {
        if (items == null || items.Count == 0)
            return items;

        // 将字段合并到当前 item 中，遇到 line 时开始新的 item
        var result = new List<Dictionary<string, object>>();
        // Items are built across the input rows, not per row; a new item starts only at a "line"
        // key once the current item has fields. [{line:"1",code:"88"},{line:"2",code:"888"}] gives
        // two items, while [{code:"88"},{code:"888"}] gives one item holding code 888.
        var currentItem = new Dictionary<string, object>();

        foreach (var item in items)
        {
            foreach (var kv in item)
            {
                var key = kv.Key;
                var value = TryConvertToNumber(kv.Value);

                // 如果遇到新的 line，保存当前 item 并开始新的
                if (key == "line" && currentItem.Count > 0)
                {
                    result.Add(currentItem);
                    currentItem = new Dictionary<string, object>();
                }

                // A repeated key inside one item keeps only its last value.
                currentItem[key] = value;
            }
        }

        // 添加最后一个 item
        if (currentItem.Count > 0)
        {
            result.Add(currentItem);
        }

        return result;
    }

    /// <summary>
    /// 尝试将字符串值转换为数字（如果可能）
    /// </summary>
    private static object TryConvertToNumber(object value)
    {
        // Both parsing and writing back use the current culture; "12" becomes 12L, while "007"
        // parses to 7, writes back as "7" and so stays a string.
        if (value is string strValue)
        {
            // 尝试转换为 long
            if (long.TryParse(strValue, out long longValue) && longValue.ToString() == strValue)
                return longValue;

            // 尝试转换为 double
            if (double.TryParse(strValue, out double doubleValue) && doubleValue.ToString() == strValue)
                return doubleValue;
        }

        // Values that are not strings, and strings that do not write back as the same number text
        // (leading zeros, more digits than the number keeps), pass through unchanged.
        return value;
    }

}

// Stand-in for Furion's remote requests: "url".SetBody(x).PostAsAsync<T>() and IHttpRemoteService, sent with HttpClient.
using System.Net.Http.Json;
using System.Text.Json;

namespace Furion.RemoteRequest
{
    /// <summary>A request being built for one URL.</summary>
    public sealed class HttpRequestPart
    {
        /// <summary>
        /// One static HttpClient serves every request in this stub, while Furion takes its clients
        /// from IHttpClientFactory.
        /// </summary>
        internal static readonly HttpClient Client = new();
        private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

        public HttpRequestPart(string url) { RequestUrl = url; }
        public string RequestUrl { get; }
        public object Body { get; private set; }
        public Dictionary<string, string> Headers { get; } = [];

        /// <summary>
        /// The body is always sent as JSON with web defaults (camelCase names), while Furion's
        /// SetBody also takes a content type and an encoding, for example for forms.
        /// </summary>
        public HttpRequestPart SetBody(object body) { Body = body; return this; }
        public HttpRequestPart SetHeaders(IDictionary<string, string> headers) { foreach (var h in headers) Headers[h.Key] = h.Value; return this; }

        public Task<T> PostAsAsync<T>(CancellationToken cancellationToken = default) => SendAsAsync<T>(HttpMethod.Post, cancellationToken);
        public Task<T> GetAsAsync<T>(CancellationToken cancellationToken = default) => SendAsAsync<T>(HttpMethod.Get, cancellationToken);

        private async Task<T> SendAsAsync<T>(HttpMethod method, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(method, RequestUrl);
            if (Body != null) request.Content = JsonContent.Create(Body, Body.GetType(), options: Json);
            foreach (var h in Headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var response = await Client.SendAsync(request, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<T>(Json, cancellationToken);
        }
    }
}

namespace Furion.RemoteRequest.Extensions
{
    public static class HttpRequestStringExtensions
    {
        public static HttpRequestPart SetBody(this string url, object body) => new HttpRequestPart(url).SetBody(body);
        /// <summary>GET of the URL; the response is handed back as it came.</summary>
        public static Task<HttpResponseMessage> GetAsync(this string url, CancellationToken cancellationToken = default) =>
            HttpRequestPart.Client.GetAsync(url, cancellationToken);
    }
}

namespace Furion.HttpRemote
{
    /// <summary>Sends HTTP requests for the services.</summary>
    public interface IHttpRemoteService
    {
        Task<Stream> GetAsStreamAsync(string requestUri, CancellationToken cancellationToken = default);
    }

    internal sealed class HttpRemoteService : IHttpRemoteService
    {
        public async Task<Stream> GetAsStreamAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            var response = await RemoteRequest.HttpRequestPart.Client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }
    }
}

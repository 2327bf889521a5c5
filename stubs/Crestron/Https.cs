// Stand-in for Crestron's HTTPS client (Crestron.SimplSharp.Net.Https), sending the requests with .NET's
// HttpClient. When the environment variable CLOUD_STUB_URL is set (e.g. http://127.0.0.1:8089), every
// request goes to that address instead, keeping its path and query. Not Crestron's code.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Crestron.SimplSharp.Net.Https
{
    public enum RequestType
    {
        Get,
        Post
    }

    public enum HTTPS_CALLBACK_ERROR
    {
        COMPLETED,
        UNKNOWN_ERROR
    }

    public class UrlParser
    {
        private string _url;

        public void Parse(string url)
        {
            // This stub only keeps the string, while Crestron's UrlParser splits a URL into parts
            // such as host and path; a malformed URL here fails only in Send and reaches the
            // callback as UNKNOWN_ERROR.
            _url = url;
        }

        public override string ToString()
        {
            return _url;
        }
    }

    public class HttpsHeaders
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void SetHeaderValue(string name, string value)
        {
            Values[name] = value;
        }
    }

    public class HttpsClientRequest
    {
        public UrlParser Url { get; private set; } = new UrlParser();
        public RequestType RequestType { get; set; }
        public HttpsHeaders Header { get; private set; } = new HttpsHeaders();
        public string ContentString { get; set; }
    }

    public class HttpsClientResponse
    {
        public int Code { get; internal set; }
        public string ContentString { get; internal set; }
    }

    public class HttpsClient
    {
        public delegate void HTTPSClientResponseCallback(HttpsClientResponse userobj, HTTPS_CALLBACK_ERROR error);

        private static readonly HttpClient Client = new HttpClient();

        public int DispatchAsync(HttpsClientRequest aRequest, HTTPSClientResponseCallback aCallbackObject)
        {
            Task.Run(async () =>
            {
                HttpsClientResponse response;
                try
                {
                    response = await Send(aRequest);
                }
                catch (Exception)
                {
                    aCallbackObject(null, HTTPS_CALLBACK_ERROR.UNKNOWN_ERROR);
                    return;
                }
                aCallbackObject(response, HTTPS_CALLBACK_ERROR.COMPLETED);
            });
            return 0;
        }

        private static async Task<HttpsClientResponse> Send(HttpsClientRequest request)
        {
            var uri = new Uri(request.Url.ToString());
            var stub = Environment.GetEnvironmentVariable("CLOUD_STUB_URL");
            if (!string.IsNullOrEmpty(stub))
            {
                uri = new Uri(stub.TrimEnd('/') + uri.PathAndQuery);
            }

            var message = new HttpRequestMessage(request.RequestType == RequestType.Post ? HttpMethod.Post : HttpMethod.Get, uri);
            if (request.ContentString != null)
            {
                message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(request.ContentString));
            }
            foreach (var header in request.Header.Values)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            using (var answer = await Client.SendAsync(message))
            {
                return new HttpsClientResponse { Code = (int)answer.StatusCode, ContentString = await answer.Content.ReadAsStringAsync() };
            }
        }
    }
}

/*
 * Builds and sends HTTPS requests. UrlBuilder joins a host, path segments and escaped query pairs
 * into one https URL. RequestBuilder fills a single HttpsClientRequest with that URL, the method,
 * the headers and the body. HttpsClientAsync then dispatches each request on a new HttpsClient and
 * hands the answer to the callback.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp.Net.Https;

namespace Braretia.Driver.Helper.Https
{
    public enum HttpsStatusCode
    {
        Ok = 200
    }

    public interface IHttpsClientAsync
    {
        void SendRequestAsync(HttpsClientRequest request, HttpsClient.HTTPSClientResponseCallback callback);
    }

    public class HttpsClientAsync : IHttpsClientAsync
    {
        public void SendRequestAsync(HttpsClientRequest request, HttpsClient.HTTPSClientResponseCallback callback)
        {
            new HttpsClient().DispatchAsync(request, callback);
        }
    }

    public class UrlBuilder
    {
        #region Private Fields

        private string _host;

        private readonly List<string> _paths = new List<string>();

        private readonly List<string> _queryParams = new List<string>();

        #endregion

        #region Methods

        public UrlBuilder AddHost(string host)
        {
            _host = host;
            return this;
        }

        public UrlBuilder AddPath(string path)
        {
            _paths.Add(path);
            return this;
        }

        public UrlBuilder AddQueryParams(string name, string value)
        {
            // Only the value is escaped, and a null value counts as empty: AddQueryParams("a", "x
            // y") adds a=x%20y, while the name goes in as given.
            _queryParams.Add(name + "=" + Uri.EscapeDataString(value ?? string.Empty));
            return this;
        }

        public string Build()
        {
            var url = "https://" + _host + "/" + string.Join("/", _paths);
            return _queryParams.Count == 0 ? url : url + "?" + string.Join("&", _queryParams);
        }

        #endregion
    }

    public class RequestBuilder
    {
        private readonly HttpsClientRequest _request = new HttpsClientRequest();

        public RequestBuilder AddUrl(string url)
        {
            _request.Url.Parse(url);
            return this;
        }

        public RequestBuilder AddRequestType(RequestType requestType)
        {
            _request.RequestType = requestType;
            return this;
        }

        public RequestBuilder AddHeader(string name, string value)
        {
            _request.Header.SetHeaderValue(name, value);
            return this;
        }

        public RequestBuilder AddBody(string body)
        {
            _request.ContentString = body;
            return this;
        }

        /// <summary>
        /// Build returns the builder's one request object, so Add calls made after Build still
        /// change it.
        /// </summary>
        public HttpsClientRequest Build()
        {
            return _request;
        }
    }
}

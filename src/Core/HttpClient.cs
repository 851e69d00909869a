/*
 * Sends GET, POST, PUT and DELETE requests through a RestSharp client and hands each result to a
 * callback. Every verb builds its request with CreateRequest, which adds the client version
 * header. It then appends the optional query parameters and headers, and for POST and PUT a JSON
 * body. The call blocks on the async send, so the callback runs on the calling thread before the
 * method returns. Each RestResponse is copied into an HttpClientResponse, so callers do not depend
 * on RestSharp types.
 */
using System;
using SolneZo.Core.Utilities;
using RestSharp;

namespace SolneZo.Core
{
    public class HttpClient : IHttpClient
    {
        private const string HTTP_CLIENT_VERSION_KEY = "X-Client-Version";
        private const string HTTP_CLIENT_VERSION_VALUE = "1.2.7";

        private RestClient _client;

        public HttpClient(string baseAddress = "")
        {
            // A null or empty base address leaves the client without one, so each url passed to
            // the verbs must then be absolute; with a base, a path such as "/profiles/1" is
            // resolved against it.
            _client = new RestClient(string.IsNullOrEmpty(baseAddress) ? new RestClientOptions() : new RestClientOptions(baseAddress));
        }

        // Public Methods
        public void Get(string url, OnResponseCallback callback, StringStringDictionary query = null,
            StringStringDictionary headers = null)
        {
            var request = CreateRequest(url, Method.Get);

            if (query != null)
            {
                foreach (var keyPair in query)
                {
                    request.AddQueryParameter(keyPair.Key, keyPair.Value);
                }
            }

            if (headers != null)
            {
                foreach (var keyPair in headers)
                {
                    request.AddHeader(keyPair.Key, keyPair.Value);
                }
            }

            // Reading Result waits on this thread for the send to finish; an exception from the
            // task arrives wrapped in AggregateException.
            var response = _client.ExecuteAsync(request).Result;
            // SafelyInvoke skips a null callback, and one whose method does not take exactly one
            // parameter, so in both cases the response is dropped silently.
            callback.SafelyInvoke(HttpClientResponse.CreateFromRest(response));
        }

        public void Post<T>(string url, T postData, OnResponseCallback callback,
            StringStringDictionary query = null, StringStringDictionary headers = null)
            where T : class
        {
            var request = CreateRequest(url, Method.Post);
            // RestSharp serializes the body to JSON; query and header entries are added
            // afterwards, in dictionary enumeration order.
            request.AddJsonBody(postData);

            if (query != null)
            {
                foreach (var keyPair in query)
                {
                    request.AddQueryParameter(keyPair.Key, keyPair.Value);
                }
            }

            if (headers != null)
            {
                foreach (var keyPair in headers)
                {
                    request.AddHeader(keyPair.Key, keyPair.Value);
                }
            }

            var response = _client.ExecuteAsync(request).Result;
            callback.SafelyInvoke(HttpClientResponse.CreateFromRest(response));
        }

        public void Put<T>(string url, T putData, OnResponseCallback callback,
            StringStringDictionary query = null, StringStringDictionary headers = null)
            where T : class
        {
            var request = CreateRequest(url, Method.Put);
            request.AddJsonBody(putData);

            if (query != null)
            {
                foreach (var keyPair in query)
                {
                    request.AddQueryParameter(keyPair.Key, keyPair.Value);
                }
            }

            if (headers != null)
            {
                foreach (var keyPair in headers)
                {
                    request.AddHeader(keyPair.Key, keyPair.Value);
                }
            }

            var response = _client.ExecuteAsync(request).Result;
            callback.SafelyInvoke(HttpClientResponse.CreateFromRest(response));
        }

        public void Delete(string url, OnResponseCallback callback, StringStringDictionary query = null,
            StringStringDictionary headers = null)
        {
            var request = CreateRequest(url, Method.Delete);

            if (query != null)
            {
                foreach (var keyPair in query)
                {
                    request.AddQueryParameter(keyPair.Key, keyPair.Value);
                }
            }

            if (headers != null)
            {
                foreach (var keyPair in headers)
                {
                    request.AddHeader(keyPair.Key, keyPair.Value);
                }
            }

            var response = _client.ExecuteAsync(request).Result;
            callback.SafelyInvoke(HttpClientResponse.CreateFromRest(response));
        }

        // Private Member Methods
        private RestRequest CreateRequest(string url, Method method) =>
            new RestRequest(url, method)
                .AddHeader(HTTP_CLIENT_VERSION_KEY, HTTP_CLIENT_VERSION_VALUE);
    }
}

/*
 * Copies a RestSharp response into a plain settable object, so callers of HttpClient can read
 * status, body, headers and errors without RestSharp types.
 */
using System;
using System.Collections.Generic;
using System.Net;
using RestSharp;

namespace SolneZo.Core
{
    public class HttpHeaderParameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
    
    public class HttpClientResponse
    {
        public static HttpClientResponse CreateFromRest(RestResponse response)
        {
            var restHeader = response.Headers;
            var headers = new List<HttpHeaderParameter>();
            // A null header collection gives an empty list rather than null, so Headers is never
            // null for responses built here.
            if (restHeader != null)
            {
                foreach (var param in restHeader)
                {
                    headers.Add(new HttpHeaderParameter()
                    {
                        Key = param.Name,
                        Value = param.Value
                    });
                }
            }

            // ErrorException and ErrorMessage are carried over unchanged, so a caller can inspect
            // a failed send alongside the status code.
            return new HttpClientResponse()
            {
                ContentType = response.ContentType,
                ContentLength = response.ContentLength,
                Content = response.Content,
                StatusCode = response.StatusCode,
                StatusDescription = response.StatusDescription,
                RawBytes = response.RawBytes,
                ResponseUri = response.ResponseUri,
                Server = response.Server,
                Headers = headers,
                ErrorException = response.ErrorException,
                ErrorMessage = response.ErrorMessage,
                Version = response.Version
            };
        }
        
        public string ContentType { get; set; }
        public long? ContentLength { get; set; }
        public string Content { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public bool IsSuccessStatusCode
        {
            get
            {
                // Counts the 2xx range that HttpStatusCode names, from 200 (OK) to 226 (IMUsed)
                // inclusive: 204 gives true, while 301 or 404 gives false.
                return StatusCode >= HttpStatusCode.OK &&
                StatusCode <= HttpStatusCode.IMUsed;
            }
        }

        public string StatusDescription { get; set; }
        public byte[] RawBytes { get; set; }
        public Uri ResponseUri { get; set; }
        public string Server { get; set; }
        public IReadOnlyCollection<HttpHeaderParameter> Headers { get; set; }
        public string ErrorMessage { get; set; }
        public Exception ErrorException { get; set; }
        public Version Version { get; set; }
    }
}

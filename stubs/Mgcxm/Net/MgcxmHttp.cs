// Stand-in for the Openlabs.Mgcxm library's HTTP server types, over a System.Net.HttpListener context.
using System.Net;
using Newtonsoft.Json;

namespace Openlabs.Mgcxm.Net {
    public enum HttpStatusCodes {
        OK                  = 200,
        InternalServerError = 500
    }

    public sealed class MgcxmHttpRequest {
        private readonly HttpListenerContext _context;

        public MgcxmHttpRequest(HttpListenerContext context) {
            _context = context;
        }
    }

    public sealed class MgcxmHttpResponse {
        private readonly HttpListenerContext _context;
        private          byte[]              _body = Array.Empty<byte>();

        public MgcxmHttpResponse(HttpListenerContext context) {
            _context = context;
        }

        public MgcxmHttpResponse Status(HttpStatusCodes code) {
            _context.Response.StatusCode = (int) code;
            return this;
        }

        /// <summary>
        /// A string is sent as it is, any other value as JSON.
        /// </summary>
        public MgcxmHttpResponse Content<T>(T value) {
            var text = value is string str ? str : JsonConvert.SerializeObject(value);
            _body = System.Text.Encoding.UTF8.GetBytes(text);
            return this;
        }

        public void Finish() {
            _context.Response.ContentLength64 = _body.Length;
            _context.Response.OutputStream.Write(_body);
            _context.Response.Close();
        }
    }
} // namespace Openlabs.Mgcxm.Net

using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// Carries requests to the platform's services: each service answers under its name below the
    /// federation's root address.
    /// </summary>
    public class Federation
    {
        private readonly HttpMessageInvoker invoker;

        public Federation(Uri root, HttpMessageHandler handler)
        {
            Root = root;
            invoker = new HttpMessageInvoker(handler, false);
        }

        public Uri Root { get; private set; }

        /// <summary>
        /// Sends the request to its service and gives the raw answer, whatever its status.
        /// </summary>
        public Task<HttpResponseMessage> SendRequest(FedRequestMessage request, CancellationToken ct)
        {
            request.RequestUri = new Uri(Root, request.Service + "/" + request.Path);
            return invoker.SendAsync(request, ct);
        }
    }

    /// <summary>
    /// A request to one of the platform's services: the service, the path below it and an optional
    /// JSON body.
    /// </summary>
    public class FedRequestMessage : HttpRequestMessage
    {
        public FedRequestMessage(OnlineService service, HttpMethod method, string path, JToken body = null) : base(method, (Uri)null)
        {
            Service = service;
            Path = path;
            if (body != null)
                Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
        }

        public OnlineService Service { get; private set; }
        public string Path { get; private set; }
    }

    /// <summary>
    /// A service's JSON answer and the date the server gave it.
    /// </summary>
    public class JsonResponse
    {
        public JsonResponse(JToken token, DateTime date)
        {
            Token = token;
            Date = date;
        }

        public JToken Token { get; private set; }
        public DateTime Date { get; private set; }
    }

    /// <summary>
    /// A service answered a request with an error status.
    /// </summary>
    public class OnlineRequestFailedException : Exception
    {
        public OnlineRequestFailedException(FedRequestMessage request, HttpStatusCode statusCode, string body)
            : base($"{request.Method} {request.Service}/{request.Path} failed: {(int)statusCode} {body}")
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}

/*
 * Routes every POST and GET through one SendExAsync method, and adds a pass-through step that logs
 * failed responses. TraceRequestFailure returns the same response it receives, so it can sit in a
 * call chain before status handling.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace GarroLix.Extensions
{
    using static System.Diagnostics.Trace;

    public static class HttpRequestExtensions
    {

        public static async Task<HttpResponseMessage> PostExAsync(this HttpClient client, System.Uri requestUri, HttpContent content, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = content };
            return await client.SendExAsync(request, cancellationToken);
        }

        public static async Task<HttpResponseMessage> GetExAsync(this HttpClient client, System.Uri requestUri, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            return await client.SendExAsync(request, cancellationToken);
        }

        public static async Task<HttpResponseMessage> SendExAsync(this HttpClient client, HttpRequestMessage request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await client.SendAsync(request, cancellationToken);
        }

        public static HttpResponseMessage TraceRequestFailure(this HttpResponseMessage httpResponse, [CallerMemberName] string callerMember = null)
        {
            if (!httpResponse.IsSuccessStatusCode)
            {
                string errContent;
                try
                {
                    // Reads the body synchronously; if reading fails, the exception type and text
                    // replace the body in the log line rather than being thrown.
                    errContent = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
                catch (System.Exception e)
                {
                    errContent = $"(Could not read content : {e.GetType().Name} : {e.Message})";
                }
                // CallerMemberName supplies the calling method's name, so the trace shows which
                // operation failed.
                TraceError($"Request on {callerMember} for method {httpResponse.RequestMessage.RequestUri} failed with http error code {httpResponse.StatusCode}: {errContent}.");
            }
            return httpResponse;
        }



    }
}

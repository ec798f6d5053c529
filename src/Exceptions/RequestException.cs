/*
 * Turns a failed HTTP response into an exception whose message prefers the error text sent by the
 * server. The constructor records endpoint and status and reads both the request and response
 * bodies at once. Message then parses the response body lazily, falling back to the text given at
 * construction. HandleRequestException picks that fallback text from the status code and throws.
 * ToString combines message, endpoint, status and both bodies into a report.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;


namespace GarroLix.Exceptions
{

    public class RequestException : HttpRequestException
    {
        /// <summary>
        /// Cache for Message, computed on first read and reused afterwards.
        /// </summary>
        private string message;

        private string Response { get; set; }

        private string Request { get; set; }

        public HttpResponseMessage HttpResponse { get; }
        public string Endpoint { get; }
        public HttpStatusCode StatusCode { get; }
        public RequestException(string message, HttpResponseMessage httpResponse)
            : base(message)
        {


            this.HttpResponse = httpResponse;
            this.Endpoint = httpResponse.RequestMessage?.RequestUri.AbsoluteUri;
            this.StatusCode = httpResponse.StatusCode;
            // Reads both bodies once so Message and ToString work from stored strings.
            this.loadResponse();
        }
        /// <summary>
        /// When parsing yields null, for example for a JSON object with no message field, the text
        /// passed to the constructor is used.
        /// </summary>
        public override string Message => this.message ?? (this.message = this.GetSerializedMessage() ?? base.Message);


        private void loadResponse()
        {
            // Read failures are swallowed, leaving Request or Response null, which later checks
            // treat as absent.
            try
            {
                this.Request = this.HttpResponse?.RequestMessage?.Content?.ReadAsStringAsync()?.GetAwaiter().GetResult();
            }
            catch
            {
            }

            try
            {
                this.Response = this.HttpResponse?.Content?.ReadAsStringAsync()?.GetAwaiter().GetResult();
            }
            catch
            {
            }
        }

        private string GetSerializedMessage()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.Response))
                {
                    return base.Message;
                }

                // Tries the body as one message object first, then as a list of them; for example
                // [{"message":"A"},{"message":"B"}] becomes A, a new line and a tab, then B.
                try
                {
                    return JsonConvert.DeserializeObject<Contracts.Message>(this.Response).message;
                }
                catch
                {
                }

                // Reached only when the single-object parse threw, such as for a JSON array; plain
                // text that is not JSON throws here too and ends in the outer catch with the
                // constructor text.
                var errors = JsonConvert.DeserializeObject<List<Contracts.Message>>(this.Response);
                if (errors != null)
                {
                    return string.Join(Environment.NewLine + "\t", errors.Select(e => e.message)) ?? string.Empty;
                }
                return string.IsNullOrWhiteSpace(this.Response) ? base.Message : this.Response;
            }
            catch
            {
                return base.Message;
            }
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            // Any failure while formatting still returns the lines already built.
            try
            {
                stringBuilder.AppendLine(this.Message ?? "");
                stringBuilder.AppendLine("Endpoint:\t" + this.Endpoint);
                stringBuilder.AppendLine($"StatusCode:\t{(int)this.StatusCode} - {this.HttpResponse.ReasonPhrase}");

                // The literal text null is skipped in the same way as an empty body.
                if (!string.IsNullOrWhiteSpace(this.Request) && this.Request != "null")
                {
                    stringBuilder.AppendLine("Request:\t" + this.Request);
                }
                if (!string.IsNullOrWhiteSpace(this.Response) && this.Response != "null")
                {
                    stringBuilder.AppendLine("Response:\t" + this.Response);
                }

            }
            catch
            {
            }

            return stringBuilder.ToString();
        }



        /// <summary>
        /// Callers must check for success first, because any status not listed, including success
        /// codes, reaches default and throws. BadRequest passes null so the server's body becomes
        /// the message.
        /// </summary>
        public static void HandleRequestException(HttpResponseMessage httpResponse)
        {
            switch (httpResponse.StatusCode)
            {
                case System.Net.HttpStatusCode.BadRequest:
                    throw new RequestException(null, httpResponse);
                case System.Net.HttpStatusCode.Unauthorized:
                    throw new RequestException(Properties.Resources.RES_PeopleNoAccess, httpResponse);
                case System.Net.HttpStatusCode.PaymentRequired:
                    throw new RequestException(Properties.Resources.RES_PeopleAccessDenied, httpResponse);
                case System.Net.HttpStatusCode.Forbidden:
                    throw new RequestException(Properties.Resources.RES_PeopleAccessDenied, httpResponse);
                case System.Net.HttpStatusCode.NotFound:
                    throw new RequestException(Properties.Resources.RES_PeopleResourceNotFound, httpResponse);
                case System.Net.HttpStatusCode.MethodNotAllowed:
                    throw new RequestException(System.Net.HttpStatusCode.MethodNotAllowed.ToString(), httpResponse);
                case System.Net.HttpStatusCode.ProxyAuthenticationRequired:
                    throw new RequestException(Properties.Resources.RES_PeopleProxyAuthenticationRequired, httpResponse);
                case System.Net.HttpStatusCode.RequestTimeout:
                    throw new RequestException(Properties.Resources.RES_ServerTimeout, httpResponse);
                case System.Net.HttpStatusCode.InternalServerError:
                    throw new RequestException(Properties.Resources.RES_PeopleServerUnavailable, httpResponse);
                case System.Net.HttpStatusCode.BadGateway:
                case System.Net.HttpStatusCode.ServiceUnavailable:
                case System.Net.HttpStatusCode.GatewayTimeout:
                    throw new RequestException(Properties.Resources.RES_PeopleServerUnavailable, httpResponse);
                case System.Net.HttpStatusCode.HttpVersionNotSupported:
                    throw new RequestException(Properties.Resources.RES_PeopleServerUnavailable, httpResponse);
                default:
                    throw new RequestException(Properties.Resources.RES_PeopleServerUnavailable, httpResponse);
            }
        }
    }
}

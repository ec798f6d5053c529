/*
 * Wraps the HR service's web API for the add-in. Each public method builds an HTTPS address on the
 * configured host, puts the subscription key in the path and sends one authorised JSON request.
 * Every request first goes through GetClient, which spaces calls about three seconds apart using
 * one shared stopwatch and then makes a fresh, proxy-aware HttpClient. On a 401 the method asks
 * Authentication to validate and refresh the token and, if that succeeds, starts the request again
 * from scratch. A 403 on the list and version calls becomes an AccessException, and other failures
 * go to RequestException. Every request reads Authentication.Token.AccessToken when it is built,
 * so a token must be in place, normally through AuthenticateAsync, before any data call.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using GarroLix.Auth;
using GarroLix.Contracts;
using GarroLix.Entities;
using GarroLix.Exceptions;
using GarroLix.Extensions;
using GarroLix.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroLix.Engines
{
    /// <summary>
    /// One instance holds one Authentication and one stopwatch, so the spacing delay and the token
    /// are shared by every call made through it.
    /// </summary>
    public class Connector
    {
        #region Fields

        /// <summary>
        /// Proxy supplied by the caller and also passed to Authentication in the constructor. When
        /// it is null, GetClient builds a plain HttpClient; otherwise every request goes through a
        /// handler that uses this proxy.
        /// </summary>
        private readonly WebProxy _proxy;

        #endregion

        #region Properties

        /// <summary>
        /// Measures the time since the previous request. It is started in the constructor and
        /// restarted in GetClient, so even the first request waits out a gap counted from
        /// construction.
        /// </summary>
        private readonly Stopwatch Stopwatch = new Stopwatch();

        /// <summary>
        /// Supplies the bearer token for each request, and ValidateAndRefreshToken is called on 401
        /// responses.
        /// </summary>
        private Authentication Authentication { get; set; }

        #endregion Properties

        #region Methods

        public Connector(WebProxy proxy)
        {
            Authentication = new Authentication(proxy);
            _proxy = proxy;

            // Because the stopwatch starts here, a first call made 0.5 s after construction sees
            // 0 whole seconds elapsed and sleeps the full 3000 ms.
            Stopwatch.Start();
        }

        #region Also Re-used for another engine.
        /// <summary>
        /// Called once per request, so each request pays the spacing delay and gets its own client,
        /// which the caller disposes in a using block.
        /// </summary>
        private HttpClient GetClient()
        {
            // Republics can consume api at a maximum of 20 request per minute

            Thread.Sleep(Math.Max(0, (3 - (int)Stopwatch.Elapsed.TotalSeconds) * 1000));
            // Restarting after the wait makes the next gap count from this request. The wait above
            // uses the whole seconds elapsed: 1.4 s elapsed gives (3 - 1) * 1000 = 2000 ms of sleep,
            // while 5 s gives a negative value that is clamped to 0.
            // Thread.Sleep blocks the calling thread for the whole delay.
            Stopwatch.Restart();

            // This is a process-wide setting. It applies to every connection the AppDomain opens
            // afterwards, not only this client's, and it is reassigned on every call.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (_proxy != null)
            {
                var handler = new HttpClientHandler
                {
                    Proxy = _proxy
                };

                // Passing true makes disposing the client also dispose the handler, so the
                // callers' using blocks release both.
                return new HttpClient(handler, true);
            }
            return new HttpClient();
        }

        /// <summary>
        /// Delegates sign-in to Authentication and passes its success flag through unchanged.
        /// </summary>
        public async Task<bool> AuthenticateAsync()
        {
            return await Authentication.AuthenticateAsync();
        }

        /// <summary>
        /// Releases whatever sign-in state Authentication holds. The same Authentication instance
        /// stays in use for later calls.
        /// </summary>
        public void ClearAuthentication()
        {
            Authentication.ReleaseAuthentication();
        }

        /// <summary>
        /// Generic GET against any host: the caller chooses host, path and query, and the scheme is
        /// always HTTPS. UriBuilder adds the leading '?' itself, so the query should be passed
        /// without it.
        /// </summary>
        public async Task<T> GetAsync<T>(string host, string path, string query, CancellationToken cancellationToken)
        {
            // Checked before GetClient so that a call already cancelled skips the spacing delay.
            cancellationToken.ThrowIfCancellationRequested();

            var uriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path = path,
                Query = query
            };

            return await GetCoreAsync<T>(uriBuilder.Uri, cancellationToken);

        }

        /// <summary>
        /// GET on the configured service host at /api/{SubscriptionKey}/{endpoint}. The endpoint is
        /// appended as given, so "a/b" yields /api/KEY/a/b. Cancellation is first checked inside
        /// GetCoreAsync.
        /// </summary>
        public async Task<T> GetAsync<T>(string endpoint, Subscription subscription, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Whitespace-only endpoints are rejected as well, and are reported as
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(endpoint))
                throw new ArgumentNullException("endpoint");
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            var host = AppConfiguration.Environment.ProductPeopleBaseAddress;
            var uriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path = $"/api/{subscription.SubscriptionKey}/{endpoint}"
            };

            return await GetCoreAsync<T>(uriBuilder.Uri, cancellationToken);
        }

        /// <summary>
        /// Sends content as the body of a POST to /app/{SubscriptionKey}/{endpoint} and
        /// deserialises the reply into T. The subscription is dereferenced without a null check, so
        /// callers must pass one.
        /// </summary>
        public async Task<T> GetAppDataAsync<T>(string endpoint, Subscription subscription, string content, CancellationToken cancellationToken)
        {

            cancellationToken.ThrowIfCancellationRequested();

            var host = AppConfiguration.Environment.ProductPeopleBaseAddress;
            var uriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path =$"/app/{subscription.SubscriptionKey}/{endpoint}"
            };

            return await PostCoreAsync<T>(uriBuilder.Uri, content, cancellationToken);

        }

        /// <summary>
        /// Shared POST path. currentRetry counts the 401 retries made without a successful refresh;
        /// a successful refresh restarts the count at 0.
        /// </summary>
        private async Task<T> PostCoreAsync<T>(Uri subscriptionEndpointUri, string stringContent, CancellationToken cancellationToken, int currentRetry = 0)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (var client = GetClient())
            {
                // Checked again after GetClient because its sleep cannot be interrupted by the
                // token.
                cancellationToken.ThrowIfCancellationRequested();
                // The headers go on the new client's defaults, so they never pile up across calls.
                // The token is read at this point, so a retry after a refresh sends whatever token
                // Authentication then holds.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken);
                client.DefaultRequestHeaders.AcceptLanguage.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                // Writes the request body to the trace log together with the address.
                Trace.TraceInformation("{0} {1}:{2}.", nameof(PostCoreAsync), subscriptionEndpointUri, stringContent);

                // A StringContent built from a string alone is sent as text/plain with UTF-8
                // encoding; the Accept header set above governs only the reply.
                var content = new StringContent(stringContent);

                using (var httpResponse = await client.PostExAsync(subscriptionEndpointUri, content, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        httpResponse.TraceRequestFailure(nameof(PostCoreAsync));

                        //refresh token on the fly if needed
                        var repeat = httpResponse.StatusCode == HttpStatusCode.Unauthorized;
                        // Only a 401 triggers a refresh. When ValidateAndRefreshToken returns
                        // true, the whole request is sent again with the retry count back at 0.
                        if (repeat)
                            repeat = await Authentication.ValidateAndRefreshToken();

                        if (repeat)
                            return await PostCoreAsync<T>(subscriptionEndpointUri, stringContent, cancellationToken, 0);


                        // When the refresh fails but the status is still 401, the request is
                        // resent up to AppConfiguration.RetryCount times. With RetryCount 2, the
                        // calls carry currentRetry 0, 1 and 2, and the third failure falls through
                        // to the error handling.
                        if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && currentRetry < AppConfiguration.RetryCount)
                        {
                            currentRetry++;
                            return await PostCoreAsync<T>(subscriptionEndpointUri,stringContent, cancellationToken, currentRetry);
                        }

                        if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && currentRetry > AppConfiguration.RetryCount)
                        {
                            currentRetry = 0;
                        }

                        // Non-401 failures, and 401s past the retry limit, end here. If
                        // HandleRequestException returns rather than throwing, the caller gets
                        // default(T), which is null for reference types.
                        RequestException.HandleRequestException(httpResponse);
                        return default(T);
                    }

                    // ConfigureAwait(false) lets the rest of the method, including
                    // deserialisation, run off the caller's context. A body of "null" yields
                    // default(T).
                    var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(result);
                }
            }
        }

        /// <summary>
        /// Same flow as PostCoreAsync, but as a GET with no body; both GetAsync overloads end here.
        /// </summary>
        private async Task<T> GetCoreAsync<T>(Uri endpoint, CancellationToken cancellationToken, int currentRetry = 0)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (var client = GetClient())
            {
                // Checked again after GetClient because its sleep cannot be interrupted by the
                // token.
                cancellationToken.ThrowIfCancellationRequested();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken);
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                Trace.TraceInformation("GetCoreAsync {0}", endpoint);

                using (var httpResponse = await client.GetExAsync(endpoint, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        httpResponse.TraceRequestFailure(nameof(GetCoreAsync));

                        //refresh token on the fly if needed
                        var repeat = httpResponse.StatusCode == HttpStatusCode.Unauthorized;
                        if (repeat)
                            repeat = await Authentication.ValidateAndRefreshToken();

                        if (repeat)
                            return await GetCoreAsync<T>(endpoint, cancellationToken, 0);

                        if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && currentRetry < AppConfiguration.RetryCount)
                        {
                            currentRetry++;
                            // The argument currentRetry++ passes the value already raised on the
                            // line above, so the next call receives one more than this call had.
                            // The post-increment only changes the local variable.
                            return await GetCoreAsync<T>(endpoint, cancellationToken, currentRetry++);
                        }

                        if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && currentRetry > AppConfiguration.RetryCount)
                        {
                            currentRetry = 0;
                        }

                        // Reached by non-401 failures and by 401s past RetryCount. If
                        // HandleRequestException does not throw, the result is default(T).
                        RequestException.HandleRequestException(httpResponse);
                        return default(T);
                    }

                    var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(result);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fetches a list's metadata from
        /// businesscore/officeExtensions/getListMetadata/{Module}/{Service}/{Name} and returns it
        /// as a QueryInstance. It repeats the header and error handling of GetCoreAsync inline,
        /// without a retry counter, so that it can turn a 403 into an AccessException and read the
        /// Version response header.
        /// </summary>
        public async Task<QueryInstance> GetListInfoAsync(QueryItem queryItem, Subscription subscription, CancellationToken cancellationToken)
        {
            if (queryItem == null)
                throw new ArgumentNullException("queryItem");
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            cancellationToken.ThrowIfCancellationRequested();

            var host = AppConfiguration.Environment.ProductPeopleBaseAddress;
            var infoUriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path = $"/api/{subscription.SubscriptionKey}/businesscore/officeExtensions/getListMetadata/{queryItem.Module}/{queryItem.Service}/{queryItem.Name}"
            };

            using (HttpClient client = GetClient())
            {
                cancellationToken.ThrowIfCancellationRequested();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken);
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                Trace.TraceInformation("GetListInfoAsync {0}", infoUriBuilder.Uri);

                using (HttpResponseMessage httpResponse = await client.GetExAsync(infoUriBuilder.Uri, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        httpResponse.TraceRequestFailure(nameof(GetListInfoAsync));

                        //refresh token on the fly if needed
                        var repeat = httpResponse.StatusCode == HttpStatusCode.Unauthorized;
                        if (repeat)
                            repeat = await Authentication.ValidateAndRefreshToken();

                        if (repeat)
                            return await GetListInfoAsync(queryItem, subscription, cancellationToken);

                        // Checked only after the refresh attempt. A 403 is never refreshed; it
                        // becomes an AccessException that names the list's Description and the
                        // subscription's Key (not the SubscriptionKey used in the address),
                        // followed by the check-access hint.
                        if (httpResponse.StatusCode == HttpStatusCode.Forbidden)
                        {
                            throw new AccessException(string.Format(Resources.RES_ListAccessDenied, queryItem.Description, subscription.Key) + Environment.NewLine + Resources.RES_CheckUserAccess);
                        }

                        RequestException.HandleRequestException(httpResponse);
                        return null;
                    }

                    var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    QueryInstance queryInstance = JsonConvert.DeserializeObject<QueryInstance>(result);
                    // When the Version header is present, its first value becomes ApiVersion.
                    // Without the header, ApiVersion keeps whatever deserialisation gave it.
                    if (httpResponse.Headers.TryGetValues("Version", out var version))
                        queryInstance.ApiVersion = version.FirstOrDefault();

                    return queryInstance;
                }
            }
        }

        /// <summary>
        /// Fetches the lookup values for one parameter of a list from
        /// /app/{SubscriptionKey}/{Module}/{Service}/lookup/{Name}/{parameter.Name}, always with
        /// the fixed query $search=undefined. The parameter is not null-checked, so it must be
        /// supplied.
        /// </summary>
        public async Task<List<ValueListItem>> GetParamsListItemsAsync(QueryItem queryItem, ParameterInstance parameter, Subscription subscription, CancellationToken cancellationToken)
        {
            if (queryItem == null)
                throw new ArgumentNullException("queryItem");
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            cancellationToken.ThrowIfCancellationRequested();

            var host = AppConfiguration.Environment.ProductPeopleBaseAddress;
            var infoUriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path = $"/app/{subscription.SubscriptionKey}/{queryItem.Module}/{queryItem.Service}/lookup/{queryItem.Name}/{parameter.Name}",
                Query = "$search=undefined"
            };

            using (HttpClient client = GetClient())
            {
                cancellationToken.ThrowIfCancellationRequested();

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken);
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                Trace.TraceInformation("GetParamsListItemsAsync {0}", infoUriBuilder.Uri);

                using (var httpResponse = await client.GetExAsync(infoUriBuilder.Uri, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        httpResponse.TraceRequestFailure(nameof(GetParamsListItemsAsync));

                        //refresh token on the fly if needed
                        var repeat = httpResponse.StatusCode == HttpStatusCode.Unauthorized;
                        if (repeat)
                            repeat = await Authentication.ValidateAndRefreshToken();

                        if (repeat)
                            return await GetParamsListItemsAsync(queryItem, parameter, subscription, cancellationToken);

                        // Uses the same list-level denial message as GetListInfoAsync, so the
                        // message names the list, not the parameter.
                        if (httpResponse.StatusCode == HttpStatusCode.Forbidden)
                        {
                            throw new AccessException(string.Format(Resources.RES_ListAccessDenied, queryItem.Description, subscription.Key) + Environment.NewLine + Resources.RES_CheckUserAccess);
                        }

                        RequestException.HandleRequestException(httpResponse);
                        return null;
                    }

                    var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The reply must be a JSON array of ValueListItem; a body of "null"
                    // deserialises to a null list.
                    return JsonConvert.DeserializeObject<List<ValueListItem>>(result);
                }
            }
        }

        /// <summary>
        /// Returns every list the subscription offers, read from
        /// businesscore/officeExtensions/getLists/false, as a QueryItemCollection sorted by
        /// Description.
        /// </summary>
        public async Task<QueryItemCollection> GetAvailableListsAsync(Subscription subscription, CancellationToken cancellationToken)
        {
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            cancellationToken.ThrowIfCancellationRequested();

            var host = AppConfiguration.Environment.ProductPeopleBaseAddress;
            var uriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path = $"api/{subscription.SubscriptionKey}/businesscore/officeExtensions/getLists/false"
            };

            using (HttpClient client = GetClient())
            {
                cancellationToken.ThrowIfCancellationRequested();

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken);
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                Trace.TraceInformation("GetAvailableListsAsync {0}", uriBuilder.Uri);
                using (var httpResponse = await client.GetExAsync(uriBuilder.Uri, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        httpResponse.TraceRequestFailure(nameof(GetAvailableListsAsync));

                        //refresh token on the fly if needed
                        var repeat = httpResponse.StatusCode == HttpStatusCode.Unauthorized;
                        if (repeat)
                            repeat = await Authentication.ValidateAndRefreshToken();

                        if (repeat)
                            return await GetAvailableListsAsync(subscription, cancellationToken);

                        if (httpResponse.StatusCode == HttpStatusCode.Forbidden)
                        {
                            // A 403 here means no access to the service as a whole rather than to
                            // one list, so the general no-access message is used.
                            throw new AccessException(Resources.RES_PeopleNoAccess + Environment.NewLine + Resources.RES_CheckUserAccess);
                        }

                        RequestException.HandleRequestException(httpResponse);

                        return null;
                    }

                    var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // OrderBy sorts ascending with the current culture's string comparison.
                    // Because it is stable, lists with equal descriptions keep the order the
                    // service sent them in.
                    var queryItems = new QueryItemCollection(JsonConvert.DeserializeObject<IEnumerable<QueryItem>>(result).OrderBy(q => q.Description));
                    // As with list metadata, the first Version header value is stored on the
                    // collection.
                    if (httpResponse.Headers.TryGetValues("Version", out var version))
                        queryItems.ApiVersion = version.FirstOrDefault();

                    return queryItems;
                }
            }
        }

        /// <summary>
        /// Reads the subscription's product versions from businessCore/productInfos/getVersions.
        /// Error handling matches GetAvailableListsAsync, but no Version header is read.
        /// </summary>
        public async Task<ProductVersion> GetSubscriptionVersionAsync(Subscription subscription, CancellationToken cancellationToken)
        {
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            cancellationToken.ThrowIfCancellationRequested();

            var host = AppConfiguration.Environment.ProductPeopleBaseAddress;
            var uriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttps,
                Host = host,
                Path = $"api/{subscription.SubscriptionKey}/businessCore/productInfos/getVersions"
            };

            using (HttpClient client = GetClient())
            {
                cancellationToken.ThrowIfCancellationRequested();

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Authentication.Token.AccessToken);
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentCulture.Name));
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                Trace.TraceInformation("GetSubscriptionVersionAsync {0}", uriBuilder.Uri);
                using (var httpResponse = await client.GetExAsync(uriBuilder.Uri, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        httpResponse.TraceRequestFailure(nameof(GetSubscriptionVersionAsync));

                        //refresh token on the fly if needed
                        var repeat = httpResponse.StatusCode == HttpStatusCode.Unauthorized;
                        if (repeat)
                            repeat = await Authentication.ValidateAndRefreshToken();

                        if (repeat)
                            return await GetSubscriptionVersionAsync(subscription, cancellationToken);

                        // The same general no-access message as for the list catalogue, since this
                        // call is not tied to one list.
                        if (httpResponse.StatusCode == HttpStatusCode.Forbidden)
                            throw new AccessException(Resources.RES_PeopleNoAccess + Environment.NewLine + Resources.RES_CheckUserAccess);

                        RequestException.HandleRequestException(httpResponse);

                        return null;
                    }

                    var result = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                    // The whole body is deserialised into a single ProductVersion; a body of
                    // "null" returns null.
                    return JsonConvert.DeserializeObject<ProductVersion>(result);
                }
            }
        }

        #endregion Methods
    }
}

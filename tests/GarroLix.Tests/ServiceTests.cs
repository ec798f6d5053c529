/*
 * Exercises the connector, request-error handling, paging and device-flow sign-in against HTTP
 * services on localhost, with tokens obtained through the Services helper. Connect builds a
 * Connector and uses reflection to put a chosen token into its non-public Authentication, so each
 * test starts already signed in. Asynchronous failures are read through Failure, which blocks on
 * the task and unwraps the AggregateException. The last test drives the wait dialog on Excel's UI
 * thread and reads its message box through the Excel helper.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GarroLix.Auth;
using GarroLix.Contracts;
using GarroLix.Engines;
using GarroLix.Entities;
using GarroLix.Exceptions;
using GarroLix.Extensions;
using GarroLix.Properties;
using Newtonsoft.Json;
using Xunit;

namespace GarroLix.Tests
{
    public class ServiceTests
    {
        private static Subscription Subscription(string workspace, string organization, string key) =>
            new Subscription { WorkspaceKey = workspace, OrganizationKey = organization, Key = key };

        private static Connector Connect(TokenResponse token, out Authentication authentication)
        {
            var connector = new Connector(null);
            // Authentication is a non-public instance property, so it is read by reflection. The
            // out parameter hands it back so a test can check whether the token was replaced.
            authentication = (Authentication)typeof(Connector).GetProperty("Authentication", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connector);
            authentication.Token = token;
            return connector;
        }

        /// <summary>
        /// Task.Wait wraps a fault in AggregateException, so returning InnerException lets asserts
        /// check the type and message that the code actually threw. If the task succeeds instead,
        /// Assert.Throws fails the test.
        /// </summary>
        private static Exception Failure(Task task) => Assert.Throws<AggregateException>(() => task.Wait()).InnerException;

        [Fact]
        public void A_401_with_an_expiring_token_refreshes_it_and_retries()
        {
            // The refresh token is valid but the access token is bogus and lasts only 60 seconds.
            // The first call is expected to get 401, and the connector must then use the refresh
            // token to get a new access token before retrying.
            var expiring = new TokenResponse { AccessToken = "expired", RefreshToken = Services.DeviceFlowToken().RefreshToken, ExpiresIn = 60 };
            var connector = Connect(expiring, out var authentication);

            var version = connector.GetSubscriptionVersionAsync(Subscription("acme", "acme01", "hr-main"), CancellationToken.None).Result;

            Assert.Equal(new Version(13, 1, 0), version.ElevationFW);
            // The token held by Authentication is no longer the one that was put in, so the
            // refreshed token was kept.
            Assert.NotEqual("expired", authentication.Token.AccessToken);
        }

        [Fact]
        public void A_403_names_the_list_or_the_service_and_asks_to_check_the_access()
        {
            var connector = Connect(Services.DeviceFlowToken(), out _);
            var list = new QueryItem { Module = "payroll", Service = "salaryReview", Name = "SalaryReviewList", Description = "Salary review" };

            // The 403 message names the list by its Description rather than its Name, and the
            // subscription by its Key, followed by a line of advice.
            var denied = Failure(connector.GetListInfoAsync(list, Subscription("acme", "acme01", "hr-main"), CancellationToken.None));
            Assert.IsType<AccessException>(denied);
            Assert.Equal(string.Format(Resources.RES_ListAccessDenied, "Salary review", "hr-main") + Environment.NewLine + Resources.RES_CheckUserAccess, denied.Message);

            // When there is no list to name, the message falls back to the generic no-access text
            // plus the same advice line.
            var noAccess = Failure(connector.GetAvailableListsAsync(Subscription("fin", "fin01", "fin-main"), CancellationToken.None));
            Assert.Equal(Resources.RES_PeopleNoAccess + Environment.NewLine + Resources.RES_CheckUserAccess, noAccess.Message);
        }

        [Fact]
        public void A_request_exception_takes_the_servers_message_else_the_one_of_its_status()
        {
            RequestException Thrown(HttpStatusCode status, string body) => Assert.Throws<RequestException>(() =>
                RequestException.HandleRequestException(new HttpResponseMessage(status) { Content = new StringContent(body) }));

            // A JSON object body gives its message field unchanged.
            Assert.Equal("Bad field", Thrown(HttpStatusCode.BadRequest, "{\"message\":\"Bad field\"}").Message);
            // A JSON array body joins the messages: "A", then a new line and a tab, then "B".
            Assert.Equal("A" + Environment.NewLine + "\tB", Thrown(HttpStatusCode.Conflict, "[{\"message\":\"A\"},{\"message\":\"B\"}]").Message);
            // A body that is not JSON falls back to the resource text for the status, so 404 gives
            // the not-found message.
            Assert.Equal(Resources.RES_PeopleResourceNotFound, Thrown(HttpStatusCode.NotFound, "not json").Message);
            Assert.Equal(Resources.RES_PeopleNoAccess, Thrown(HttpStatusCode.Unauthorized, "").Message);
            Assert.Equal(Resources.RES_PeopleAccessDenied, Thrown(HttpStatusCode.Forbidden, "").Message);
            // 505, a server error, maps to the server-unavailable text.
            Assert.Equal(Resources.RES_PeopleServerUnavailable, Thrown(HttpStatusCode.HttpVersionNotSupported, "").Message);
        }

        [Fact]
        public void A_page_reads_a_null_count_before_its_items_and_requests_stop_at_a_cancelled_token()
        {
            // count comes before items and is null, yet Items must still be filled, with
            // companyKey landing in the Codigo property.
            var page = JsonConvert.DeserializeObject<ODataResponse<Company>>("{\"count\":null,\"items\":[{\"companyKey\":\"C01\"}]}");
            Assert.Equal("C01", page.Items.Single().Codigo);

            // The token is cancelled from the start. IsAssignableFrom also accepts subclasses such
            // as TaskCanceledException.
            var cancelled = new CancellationToken(true);
            using (var client = new HttpClient())
            {
                Assert.IsAssignableFrom<OperationCanceledException>(Failure(client.GetExAsync(new Uri("https://localhost/"), cancelled)));
                Assert.IsAssignableFrom<OperationCanceledException>(Failure(client.PostExAsync(new Uri("https://localhost/stand-in/approve"), new StringContent(""), cancelled)));
            }
        }

        [Fact]
        public void An_error_of_the_token_endpoint_ends_the_wait_with_the_permission_message()
        {
            // RequestAccessTokenAsync is non-public, so it is bound by reflection to a fresh
            // Authentication, in the delegate shape that WaitDialog polls with.
            var poll = (Func<HttpClient, DeviceAuthorizationResponse, CancellationToken, Task<TokenResponse>>)typeof(Authentication)
                .GetMethod("RequestAccessTokenAsync", BindingFlags.NonPublic | BindingFlags.Instance)
                .CreateDelegate(typeof(Func<HttpClient, DeviceAuthorizationResponse, CancellationToken, Task<TokenResponse>>), new Authentication(null));
            var result = DialogResult.None;
            // ShowDialog blocks, so it is queued with BeginInvoke on Excel's window, which leaves
            // the test thread free to read the error box.
            Excel.Ui(() => Excel.Window.BeginInvoke(new Action(() =>
            {
                // The device code is not one the token endpoint issued, and the expected message
                // carries the invalid_grant error it returns.
                using (var dialog = new WaitDialog(poll, new HttpClient(), new DeviceAuthorizationResponse { DeviceCode = "unknown", UserCode = "1234-5678", Interval = 1 }))
                {
                    result = dialog.ShowDialog();
                }
            })));

            Assert.Equal(string.Format(Resources.RES_ErrorGettingPermission, string.Format(Resources.RES_CouldNotGetPermission, "invalid_grant")), Excel.AnswerMessage());
            // result is set on the UI thread only after ShowDialog returns, so the test waits for
            // it. Abort is how the dialog closes after the error.
            Excel.WaitUntil(() => result != DialogResult.None);
            Assert.Equal(DialogResult.Abort, result);
        }
    }
}

/*
 * End-to-end tests of login, subscription and company choice, and logout, driven through the
 * ribbon on the shared UI thread that the Excel helper starts. A test sets or clears the saved
 * token in Settings to choose whether LogIn runs the device flow or reuses that token. Most tests
 * wrap the session in using, so disposing it clicks Logout and the next test starts logged out.
 * Clicks and picks are posted to the UI thread and the test then waits. Reads of controls run
 * inside Excel.Ui.
 */
using System;
using System.Linq;
using System.Threading;
using GarroLix.Auth;
using GarroLix.Properties;
using Xunit;

namespace GarroLix.Tests
{
    public class LoginTests
    {
        private static RoseRibbon Ribbon => Excel.Ribbon;

        [Fact]
        public void Login_runs_the_device_flow_and_lists_the_subscriptions_sorted()
        {
            // With no saved token, login has to run the device flow instead of reusing a token.
            Settings.Default.Token = null;
            using (Excel.LogIn())
            {
                Excel.Ui(() =>
                {
                    // While logged in, Login is disabled and Logout is enabled.
                    Assert.False(Ribbon.btnLogin.Enabled);
                    Assert.True(Ribbon.btnLogout.Enabled);
                    // of another group, not Active, or without the add-in's feature: left out
                    Assert.Equal(new[] { "Alpha Legacy HR", "Midway Next HR", "Omega Future HR", "Zeta Industries HR" },
                        Ribbon.cmbSubscriptions.Items.Select(i => i.Label));
                    // A successful flow stores its token in Settings.
                    Assert.NotNull(Settings.Default.Token?.AccessToken);
                });
            }
        }

        [Fact]
        public void Cancel_closes_the_wait_and_leaves_the_user_logged_out()
        {
            Settings.Default.Token = null;
            // The variable is set for this test only and cleared in finally, so later tests see
            // the default.
            Environment.SetEnvironmentVariable("STANDIN_BROWSER", "off");
            try
            {
                Excel.Click(Ribbon.btnLogin);
                // A WaitDialog is shown while the flow is pending. Pressing its Cancel button must
                // hide it, re-enable Login and leave no token saved.
                var wait = Excel.WaitFor<WaitDialog>();
                Excel.Press(wait, "btnCancel");
                Excel.WaitUntil(() => !wait.Visible);
                Excel.Ui(() => Assert.True(Ribbon.btnLogin.Enabled && !Ribbon.btnLogout.Enabled));
                Assert.Null(Settings.Default.Token);

                // the closed dialog polls no more: a later approval gives it no token
                Thread.Sleep(2000);
                // Approval comes after the dialog has closed, and the sleeps on both sides give a
                // dialog that was still polling time to receive a token. A null TokenResponse
                // therefore shows that polling has stopped.
                Services.Approve();
                Thread.Sleep(3000);
                Excel.Ui(() => Assert.Null(wait.TokenResponse));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_BROWSER", null);
            }
        }

        [Fact]
        public void Login_reuses_a_saved_token_valid_for_more_than_ten_minutes()
        {
            // Assert.Same checks that login kept this exact saved object instead of storing a
            // token from a new flow.
            var saved = Services.DeviceFlowToken();
            Settings.Default.Token = saved;
            using (Excel.LogIn())
            {
                Assert.Same(saved, Settings.Default.Token);
                // Reusing the token yields the same four subscriptions as the device flow does.
                Assert.Equal(4, Excel.Ui(() => Ribbon.cmbSubscriptions.Items.Count));
            }
        }

        [Fact]
        public void Login_warns_when_no_subscription_is_available()
        {
            // A version filter that matches no subscription leaves the list empty. Because LogIn's
            // disposable is not used here, finally resets the filter and clicks Logout directly.
            Settings.Default.AppVersionFilter = "1999.1";
            try
            {
                Excel.Click(Ribbon.btnLogin);
                Assert.Equal(Resources.RES_NoSubscriptions, Excel.AnswerMessage());
                Excel.Ui(() => Assert.False(Ribbon.cmbSubscriptions.Enabled));
            }
            finally
            {
                Settings.Default.AppVersionFilter = "";
                Excel.Ui(() => Ribbon.btnLogout.PerformClick());
            }
        }

        [Fact]
        public void Choosing_a_subscription_loads_its_companies_version_and_lists_and_checks_the_api_version()
        {
            using (Excel.LogIn())
            {
                // Picking this subscription brings up a warning that must be answered before its
                // companies load.
                Excel.Pick(Ribbon.cmbSubscriptions, "Midway Next HR");
                Assert.Equal(Resources.RES_WarningNewVersion, Excel.AnswerMessage());
                Excel.WaitUntil(() => Ribbon.ddCompanies.Items.Count > 1);
                var context = Excel.AddIn.Context;
                Excel.Ui(() =>
                {
                    // active companies sorted, then <All>; the first one selected
                    var labels = Ribbon.ddCompanies.Items.Select(i => i.Label).ToList();
                    Assert.Equal("<All>", labels.Last());
                    Assert.Equal(labels.Take(labels.Count - 1).OrderBy(l => l), labels.Take(labels.Count - 1));
                    // Two companies are expected besides <All>.
                    Assert.Equal(2, labels.Count - 1);
                    Assert.Same(Ribbon.ddCompanies.Items[0], Ribbon.ddCompanies.SelectedItem);
                    // The selected subscription must report ElevationFW major version 13.
                    Assert.Equal(13, context.SelectedSubscription.Version.ElevationFW.Major);
                    Assert.NotEmpty(context.QueryItems);
                });

                // a newer major version: error and sign-out
                Excel.Pick(Ribbon.cmbSubscriptions, "Omega Future HR");
                // Answering the error signs the user out: once Login is enabled again, no token is
                // saved and every data button is disabled.
                Assert.Equal(Resources.RES_InvalidVersion, Excel.AnswerMessage());
                Excel.WaitUntil(() => Ribbon.btnLogin.Enabled);
                Excel.Ui(() =>
                {
                    Assert.Null(Settings.Default.Token);
                    Assert.All(Ribbon.groupDataAccess.Items, i => Assert.False(i.Enabled));
                });
            }
        }

        [Fact]
        public void Choosing_a_company_turns_the_data_buttons_on()
        {
            using (Excel.LogIn())
            {
                // The label at index 1 is picked by its label, as a user would pick it. The test
                // then waits until the context's SelectedCompany carries that description.
                var last = Excel.Ui(() => Ribbon.ddCompanies.Items[1].Label);
                Excel.Pick(Ribbon.ddCompanies, last);
                Excel.WaitUntil(() => Excel.AddIn.Context.SelectedCompany?.Descricao == last);
                Excel.Ui(() => Assert.All(Ribbon.groupDataAccess.Items, i => Assert.True(i.Enabled)));
            }
        }

        [Fact]
        public void Logout_forgets_the_token_and_clears_the_drop_downs()
        {
            // The session from LogIn is not disposed here, because the Logout click ends it.
            // Disposing would click Logout only if it were still enabled.
            Excel.LogIn();
            Excel.Click(Ribbon.btnLogout);
            Excel.WaitUntil(() => Ribbon.btnLogin.Enabled);
            Excel.Ui(() =>
            {
                Assert.Null(Settings.Default.Token);
                Assert.False(Ribbon.btnLogout.Enabled);
                // After logout every drop-down item has an empty label, and every context and data
                // button is disabled.
                Assert.All(Ribbon.cmbSubscriptions.Items.Concat(Ribbon.ddCompanies.Items), i => Assert.True(string.IsNullOrEmpty(i.Label)));
                Assert.All(Ribbon.groupContext.Items.Concat(Ribbon.groupDataAccess.Items), i => Assert.False(i.Enabled));
            });
        }
    }
}

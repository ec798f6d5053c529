using System.Linq;
using GarroLix.Auth;
using GarroLix.Contracts;
using Xunit;

namespace GarroLix.Tests
{
    public class LoginTests
    {
        [Fact]
        public void Login_runs_the_device_flow_and_lists_the_subscriptions_sorted()
        {
            var ribbon = Excel.Ribbon;
            Properties.Settings.Default.Token = null;
            Excel.Click(ribbon.btnLogin);
            var wait = Excel.WaitFor<WaitDialog>();
            Excel.WaitUntil(() => ribbon.ddCompanies.Items.Count > 1);
            Excel.Ui(() =>
            {
                Assert.False(ribbon.btnLogin.Enabled);
                Assert.True(ribbon.btnLogout.Enabled);
                Assert.Equal(new[] { "Alpha Legacy HR", "Midway Next HR", "Omega Future HR", "Zeta Industries HR" },
                    ribbon.cmbSubscriptions.Items.Select(i => i.Label));
                Assert.NotNull(Properties.Settings.Default.Token);
            });
        }
    }
}

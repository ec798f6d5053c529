/*
 * Checks the ribbon right after start-up: the tab label, login and settings enabled, logout and
 * subscriptions disabled, and every data-access item off. It then saves the active workbook with a
 * definition part that names no table and expects the part to be gone.
 */
using System.Linq;
using GarroLix.Utilities;
using Xunit;

namespace GarroLix.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_labels_the_tab_leaves_only_login_on_and_registers_the_workbook_handlers()
        {
            var ribbon = Excel.Ribbon;
            Excel.Ui(() =>
            {
                Assert.Equal("GarroLix", ribbon.RoseTab.Label);
                Assert.True(ribbon.btnLogin.Enabled);
                Assert.True(ribbon.btnConfig.Enabled);
                Assert.False(ribbon.btnLogout.Enabled);
                Assert.False(ribbon.cmbSubscriptions.Enabled);
                Assert.All(ribbon.groupDataAccess.Items, item => Assert.False(item.Enabled));

                // before save, the add-in deletes definition parts whose table is gone
                var workbook = Excel.App.ActiveWorkbook;
                var part = workbook.CustomXMLParts.Add($"<Node xmlns=\"{Constants.XmlNameSpace}\" />");
                workbook.Save();
                Assert.Null(workbook.CustomXMLParts.SelectByID(part.Id));
            });
        }
    }
}

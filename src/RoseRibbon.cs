/*
 * Connects an Excel ribbon tab to the add-in's shared context. Load stores the ribbon on the
 * add-in and subscribes to context events. Login and logout events toggle the two account buttons.
 * A change to the subscription list rebuilds the subscription drop-down, selects its first entry
 * and runs the subscription handler, which clears companies and awaits the context's subscription
 * switch. A change to the company list rebuilds the company drop-down and runs the company
 * handler, which sets the context's selected company and enables the data-access buttons only when
 * one is selected. Errors appear in message boxes owned by Excel's active window.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using GarroLix.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Company = GarroLix.Contracts.Company;
using Subscription = GarroLix.Contracts.Subscription;

namespace GarroLix
{
    public partial class RoseRibbon
    {
        /// <summary>
        /// Read from the assembly's product attribute during Load. It serves as the tab label and
        /// as the caption of every message box shown here.
        /// </summary>
        public string Title { get; private set; }

        private void RoseRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            // Stores this instance on the add-in object so that it can be reached through
            // Globals.ThisAddIn.Ribbon.
            Globals.ThisAddIn.Ribbon = this;

            AssemblyProductAttribute assemblyProductAttribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>();

            // If the assembly has no AssemblyProductAttribute, the null-conditional leaves Title
            // null, and the tab label below is null too.
            Title = assemblyProductAttribute?.Product;

            this.RoseTab.Label = Title;

            // Register events
            Globals.ThisAddIn.Context.Subscriptions.ListChanged += Subscriptions_ListChanged;
            // These handlers are attached only in Load, so context events raised before the ribbon
            // loads do not reach it.
            Globals.ThisAddIn.Context.Companies.ListChanged += Companies_ListChanged;
            Globals.ThisAddIn.Context.OnLoggedIn += Context_OnLoggedIn;
            Globals.ThisAddIn.Context.OnLoggedOut += Context_OnLoggedOut;
            Globals.ThisAddIn.Context.OnSubscriptionsLoaded += Context_OnSubscriptionsLoaded;
        }



        /// <summary>
        /// The sender is cast to the loaded subscription list, and only an empty list produces a
        /// warning.
        /// </summary>
        private void Context_OnSubscriptionsLoaded(object sender, EventArgs e)
        {
            // Check number of subscriptions loaded
            if ((sender as IList<Subscription>).Count == 0)
            {
                // Wrapping Excel's active window handle in ExcelWindow makes the message box owned
                // by Excel.
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), Properties.Resources.RES_NoSubscriptions, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Login only swaps which account button is enabled. The drop-downs are updated by the
        /// list-changed handlers.
        /// </summary>
        private void Context_OnLoggedIn(object sender, EventArgs e)
        {
            this.btnLogin.Enabled = false;
            this.btnLogout.Enabled = true;
        }

        private void Context_OnLoggedOut(object sender, EventArgs e)
        {
            this.btnLogin.Enabled = true;
            this.btnLogout.Enabled = false;
        }

        private void Subscriptions_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Old items and the selection are dropped before the list is rebuilt, so stale
            // subscriptions never remain selectable.
            cmbSubscriptions.Items.Clear();
            cmbSubscriptions.SelectedItem = null;

            IList<Subscription> subscriptions = sender as IList<Subscription>;
            this.cmbSubscriptions.SuspendLayout();
            try
            {
                // With no subscriptions, one blank item with no Tag is added. It resolves to a
                // null subscription, and the drop-down is disabled below.
                if (subscriptions.Count == 0)
                {
                    RibbonDropDownItem ri = this.Factory.CreateRibbonDropDownItem();
                    cmbSubscriptions.Items.Add(ri);
                }
                else
                {
                    foreach (Subscription s in subscriptions)
                    {
                        RibbonDropDownItem ri = this.Factory.CreateRibbonDropDownItem();
                        // Tag carries the Subscription object that
                        // CmbSubscriptions_SelectionChanged reads back. The key is shown only as a
                        // tooltip.
                        ri.Tag = s;
                        ri.Label = s.Description;
                        ri.ScreenTip = s.SubscriptionKey;
                        cmbSubscriptions.Items.Add(ri);
                    }
                }
            }
            finally
            {
                // Resuming layout in finally means a failure while adding items never leaves the
                // control suspended.
                this.cmbSubscriptions.ResumeLayout();
            }

            this.cmbSubscriptions.Enabled = subscriptions.Count > 0;
            // The first item is selected, which is the blank placeholder when the list is empty.
            // The handler is then called directly, so the context follows the new selection.
            cmbSubscriptions.SelectedItem = cmbSubscriptions.Items.FirstOrDefault();
            CmbSubscriptions_SelectionChanged(cmbSubscriptions, null);
        }

        private void Companies_ListChanged(object sender, ListChangedEventArgs e)
        {
            // The company list works like the subscription list, but Enabled and the initial
            // selection are set inside the try block.
            IList<Company> companies = sender as IList<Company>;

            this.ddCompanies.SuspendLayout();
            ddCompanies.Items.Clear();
            try
            {
                if (companies.Count == 0)
                {
                    // This placeholder has no Tag, so the company handler sets SelectedCompany to
                    // null, and that disables every data-access button.
                    RibbonDropDownItem ri = this.Factory.CreateRibbonDropDownItem();
                    ddCompanies.Items.Add(ri);
                }
                else
                {
                    foreach (Company c in companies)
                    {
                        RibbonDropDownItem ri = this.Factory.CreateRibbonDropDownItem();
                        ri.Tag = c;
                        // The label comes from Descricao, and Tag holds the Company that
                        // DdCompanies_SelectionChanged reads back.
                        ri.Label = c.Descricao;
                        ddCompanies.Items.Add(ri);
                    }
                }
                this.ddCompanies.Enabled = companies.Count > 0;
                ddCompanies.SelectedItem = ddCompanies.Items.FirstOrDefault();
            }
            finally
            {
                this.ddCompanies.ResumeLayout();
            }

            // Calling the handler pushes the first company, or null, into the context and updates
            // the data-access buttons.
            DdCompanies_SelectionChanged(ddCompanies, null);

        }

        /// <summary>
        /// Awaits authentication and returns early when it reports false. Button state on success
        /// is handled by Context_OnLoggedIn, not here.
        /// </summary>
        private async void BtnLogin_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (!await Globals.ThisAddIn.Context.AuthenticateAsync())
                {
                    return;
                }
            }
            catch (AggregateException ex)
            {
                // An AggregateException gets a combined message from the extension helper. Other
                // exceptions show only their Message.
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.BuildAggregateExceptionMessage(), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is only traced, and the user sees no dialog.
                Trace.TraceInformation("Task was canceled");
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs when the selection changes and is also called directly after the list is rebuilt.
        /// It clears the companies, clears the selected company, disables the data-access buttons,
        /// and then awaits the context's subscription switch.
        /// </summary>
        private async void CmbSubscriptions_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            this.ddCompanies.Items.Clear();
            this.ddCompanies.SelectedItem = null;

            // Set subscription button state to disabled
            bool cmbSubscriptionsState = this.cmbSubscriptions.Enabled;
            // The previous Enabled state is captured first, so finally restores it instead of
            // forcing true. A drop-down disabled for an empty list therefore stays disabled, and
            // it cannot be changed while the switch is awaited.
            this.cmbSubscriptions.Enabled = false;

            // Clear RibbonDropDown State
            DdCompanies_SelectionChanged(ddCompanies, null);

            //Update selected subscription
            try
            {
                // For the placeholder item, Tag is null, so a null subscription is passed to the
                // context.
                await Globals.ThisAddIn.Context.SetSelectedSubscriptionAsync(cmbSubscriptions.SelectedItem?.Tag as Subscription);
            }
            catch (AggregateException ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.BuildAggregateExceptionMessage(), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OperationCanceledException)
            {
                Trace.TraceInformation("Task was canceled");
            }
            catch (Exception ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.cmbSubscriptions.Enabled = cmbSubscriptionsState;
            }
        }

        /// <summary>
        /// Reads the selected item's Tag as a Company. This is null when nothing is selected or the
        /// placeholder is chosen.
        /// </summary>
        private void DdCompanies_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            // Set Selected Company
            Company selectedCompany = ddCompanies.SelectedItem?.Tag as Company;
            // Enablement is checked below against the value read back from the context, not
            // against the local variable.
            Globals.ThisAddIn.Context.SelectedCompany = selectedCompany;

            // Enable/Disable Data Access Controls
            bool enabled = Globals.ThisAddIn.Context.SelectedCompany != null;
            // All four data-access buttons share a single enabled state.
            foreach (RibbonControl item in this.groupDataAccess.Items)
            {
                item.Enabled = enabled;
            }
        }

        private void BtnAdicionar_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // AddNewList reports through the out flag whether the row limit was hit, and only
                // then is a warning shown.
                Globals.ThisAddIn.AddNewList(out bool limitReached);

                // warn about limitation
                if(limitReached)
                {
                    MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), Properties.Resources.RES_ErrMaxRowsLimit, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (AggregateException ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.BuildAggregateExceptionMessage(), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OperationCanceledException)
            {
                Trace.TraceInformation("Task was canceled");
            }
            catch (Exception ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnRefresh_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Both refresh buttons use this handler. The flag is true only when
                // btnRefreshWithParams raised the click, so a click on btnRefresh passes false.
                Globals.ThisAddIn.RefreshSelectedList((sender as RibbonButton == btnRefreshWithParams), out bool limitReached);

                // warn about limitation
                if (limitReached)
                {
                    MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), Properties.Resources.RES_ErrMaxRowsLimit, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (AggregateException ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.BuildAggregateExceptionMessage(), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OperationCanceledException)
            {
                Trace.TraceInformation("Task was canceled");
            }
            catch (Exception ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnRefreshTudo_Click(object sender, RibbonControlEventArgs e)
        {
            // A wait cursor is shown while all lists refresh synchronously, and finally resets it
            // even on error.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                Globals.ThisAddIn.RefreshAllLists();
            }
            catch (AggregateException ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.BuildAggregateExceptionMessage(), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OperationCanceledException)
            {
                Trace.TraceInformation("Task was canceled");
            }
            catch (Exception ex)
            {
                MessageBox.Show(new ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd), ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Logout clears authentication and then sets the button states directly, not through
        /// Context_OnLoggedOut.
        /// </summary>
        private void BtnLogout_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.Context.ClearAuthentication();
            this.btnLogin.Enabled = true;
            this.btnLogout.Enabled = false;

            // The drop-downs are enabled again by the list-changed handlers once the lists are
            // reloaded.
            foreach (RibbonControl item in this.groupContext.Items)
            {
                item.Enabled = false;
            }

            // The data-access buttons stay disabled until a company is selected again.
            foreach (RibbonControl item in this.groupDataAccess.Items)
            {
                item.Enabled = false;
            }
        }

        private void BtnConfig_Click(object sender, RibbonControlEventArgs e)
        {
            // The settings dialog is shown modally, and the using block disposes it when the
            // dialog closes.
            using (Settings s = new Settings())
            {
                s.ShowDialog();
            }
        }

        private void BtnHelp_Click(object sender, RibbonControlEventArgs e)
        {
            // Opens the help page through the shell's default handler for the address.
            Process.Start("https://helpcenter.example/?helptopicid=1709580585&prod=payroll");
        }

        /// <summary>
        /// Adapts Excel's integer window handle to IWin32Window so that WinForms dialogs can take
        /// Excel as their owner.
        /// </summary>
        public class ExcelWindow : IWin32Window
        {
            public ExcelWindow(int hwnd)
            {
                // The int handle from Excel's Hwnd is widened to an IntPtr.
                this.Handle = new IntPtr(hwnd);
            }

            public IntPtr Handle { get; private set; }
        }
    }
}

/*
 * Code-behind for a WPF window that lists email templates in the dgAllEmails grid, backed by an
 * EmailTemplatesWindowViewModel created in the constructor. The grid's items come from a
 * multi-binding, which is re-evaluated by the search button and by every key press in the search
 * box. FillTemplates reloads the view model and sets its PageSize to the template count. It runs
 * on load and after an add or edit that reports success. Double-clicking a row opens that
 * template's edit page in the default browser. The send-test button collects recipient details in
 * a dialog and passes them to the add-in with the selected template. Bursts of grid resizes are
 * merged into one deferred height update.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DorraRo.ViewModel;
using DorraRo.ViewModel.EmailTemplates;
using DorraRo.WelnelorCore.Web.Constants;
using DorraRo.View;
namespace DorraRo
{
	public partial class EmailTemplatesWindow
	{
	    /// <summary>
	    /// True while a ChangeSize call is queued, so a burst of SizeChanged events queues only one
	    /// call; ChangeSize clears it.
	    /// </summary>
	    private bool _changeSize;

	    public EmailTemplatesWindow()
        {
            this.InitializeComponent();
            // Caps the window at the primary screen's maximized height.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            this.DataContext = new EmailTemplatesWindowViewModel();
            SearchBox.SearchButton.Click += SearchButton_Click;
            // The search handler ignores its arguments, so KeyDown can share it with the button
            // click: every key press re-runs the binding.
            SearchBox.TextBox.KeyDown += SearchButton_Click;
            WelnelorUtils.LogWriter("Loading template window", MessageSource.Template, MessageType.Information);
        }
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
           // Re-runs the grid's ItemsSource multi-binding so the list is rebuilt from the current
           // source values without replacing the binding.
           BindingOperations.GetMultiBindingExpression(dgAllEmails, ItemsControl.ItemsSourceProperty).UpdateTarget();
        }

        private void StackPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a double (or higher) click acts; a single click just selects the row.
            if(e.ClickCount>1)
            {
                // A template with Id 0 is treated as a sample and cannot be opened for editing.
                if ((dgAllEmails.SelectedItem as Template).Id != 0)
                {
                    Template item = dgAllEmails.SelectedItem as Template;
                    try
                    {

                        // The URL is site base + edit path + "/{Id}?" + query parameters, so Id 42
                        // gives ".../42?" followed by the parameters.
                        Process.Start(UrlPatterns.SITE_URL + Constant.EDIT_TEMPLATE_LINK_PART + string.Format("/{0}?", item.Id) + WelnelorRequest.GetEmaillAppUrlParams());
                    }
                    catch(Exception ex)
                    {
                        // If building the query parameters throws, the page is still opened
                        // without them and the failure is logged with the user id.
                        Process.Start(UrlPatterns.SITE_URL + Constant.EDIT_TEMPLATE_LINK_PART + string.Format("/{0}", item.Id));
                        WelnelorUtils.LogWriter("Can't encrypt userId - " + WelnelorConfig.Userid, MessageSource.Template, MessageType.Error, ex.Message);
                    }
                }
                else
                { 
                    System.Windows.Forms.MessageBox.Show("You can't edit sample template.", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }

        private async void btnNewTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The list is reloaded only when RedirectToAddTempalte returns true.
            if (AddinModule.CurrentInstance.RedirectToAddTempalte())
                await FillTemplates();
        }

        private async void btnEditTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The type test also rejects a null selection, which then gets the "select a template"
            // message.
            if (dgAllEmails.SelectedItem is Template)
            {
                if (AddinModule.CurrentInstance.RedirectToAddTempalte(dgAllEmails.SelectedItem as Template))
                    await FillTemplates();
            }
            else
            System.Windows.Forms.MessageBox.Show("Select template from list", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        private void dgAllEmails_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(!_changeSize)
            {
                _changeSize = true;
                // ApplicationIdle runs ChangeSize after pending layout and rendering work, so it
                // reads the row's settled ActualHeight.
                Dispatcher.BeginInvoke(new Action(ChangeSize), DispatcherPriority.ApplicationIdle);
            }
        }

        private async void EmailTemplates_Loaded(object sender, RoutedEventArgs e)
        {
            await FillTemplates();
        }

        /// <summary>
        /// Shared reload for load, add and edit; exceptions are logged and not rethrown, so the
        /// async void handlers that await it do not fault.
        /// </summary>
        private async Task FillTemplates()
        {
            try
            {
                await (DataContext as EmailTemplatesWindowViewModel).FillTemplates();
                (DataContext as EmailTemplatesWindowViewModel).PageSize = (DataContext as EmailTemplatesWindowViewModel).Templates.Count;
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("An error occurred during getting templates ", MessageSource.Template, MessageType.Error, ex.Message);
            }
           
        }
        /// <summary>
        /// Changes size
        /// </summary>
        private void ChangeSize()
        {
            _changeSize = false;
            // The grid gets the row's rendered height minus a fixed 70, e.g. a 470-high row gives
            // a 400-high grid.
            dgAllEmails.Height = TemplatesRow.ActualHeight - 70;
        }

        private void btnSendTestEmail_Click(object sender, RoutedEventArgs e)
        {
            if(dgAllEmails.SelectedItem is Template)
            {
                SendTestEmailWindow window = new SendTestEmailWindow();
                // ShowDialog returns true only when the dialog set DialogResult to true; a cancel
                // or close sends nothing.
                if(window.ShowDialog() == true)
                {
                    // The typed address, name and company go to PrepareTestEmail together with the
                    // selected template.
                    AddinModule.CurrentInstance.PrepareTestEmail(window.EmailAddressText.Text,
                        window.NameText.Text,
                        window.CompanyNameText.Text, dgAllEmails.SelectedItem as Template);
                }
            }
            else
            System.Windows.Forms.MessageBox.Show("Select template from list", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }
    }
}

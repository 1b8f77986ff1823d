/*
 * Runs the review step of the bulk email wizard, taking its data context from the shared main view
 * model. Each row can be checked, previewed or deleted. Deleting a row lowers the matching
 * unsubscribed or valid count, refreshes both labels and disables Send once the list is empty.
 * Send hands the emails to the view model, starts the add-in's background worker and closes the
 * wizard window.
 */
namespace DorraRo
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Helpers;
    using ViewModel;

    /// <summary>
    /// Interaction logic for BulkEmailReviewSubmit.xaml
    /// </summary>
    public partial class BulkEmailReviewSubmit : Page
    {
        #region constructors

        public BulkEmailReviewSubmit()
        {
            this.InitializeComponent();
            this.DataContext = MainViewModel.GetInstance().BulkEmailReviewSubmitViewModel;
            // Send starts enabled only when at least one recipient row exists.
            this.btnSend.IsEnabled = 
                (this.DataContext as BulkEmailReviewSubmitViewModel).NamesAndEmails.Count == 0 ? false : true;
                this.ChangeLabelsContent();
        }

        #endregion

        #region events

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new BulkEmailSelectTemplates());
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // The add-in is told no login is needed before its background worker is started.
            AddinModule.CurrentInstance.needToLogInSalesforce = false;
            (this.DataContext as BulkEmailReviewSubmitViewModel).SendEmails();
            AddinModule.CurrentInstance.ConfigureBackgroundWorkerAndRun();
            BulkEmailHelper.MainWindow.Close();
        }

        private void CheckBox_CheckAll(object sender, RoutedEventArgs e)
        {
            // Unsubscribed rows keep their state, and an indeterminate header box counts as
            // unchecked.
            foreach (var item in this.gridReview.Items)
            {
                if (!(item as EmailViewModel).IsUnsubscribed)
                {
                    (item as EmailViewModel).IsChecked = (sender as CheckBox).IsChecked == true;
                }
            }
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            // The row is the one whose button was clicked, whatever the grid has selected.
            var row = (sender as FrameworkElement).DataContext as EmailViewModel;
            ObservableCollection<EmailViewModel> models = (this.DataContext as BulkEmailReviewSubmitViewModel).NamesAndEmails;

            // The counter for the row's own category is lowered, so deleting one unsubscribed row
            // from 3 valid and 1 unsubscribed leaves 3 and 0.
            if (row.IsUnsubscribed)
            {
                (this.DataContext as BulkEmailReviewSubmitViewModel).TotalUnsubscribedEmailsCount--;
            }
            else
            {
                (this.DataContext as BulkEmailReviewSubmitViewModel).ValidToSendEmailsCount--;
            }

            models.Remove(row);
            if (models.Count == 0)
            {
                // Nothing on this page enables the button again.
                this.btnSend.IsEnabled = false;
            }

            this.ChangeLabelsContent();
        }

        private void ChangeLabelsContent()
        {
            this.TotalUnsubLabel.Content = "Total unsubscribed: " + (this.DataContext as BulkEmailReviewSubmitViewModel).TotalUnsubscribedEmailsCount.ToString();
            this.TotalValidLabel.Content = "Valid to send: " + (this.DataContext as BulkEmailReviewSubmitViewModel).ValidToSendEmailsCount.ToString();
        }

        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            var row = (sender as FrameworkElement).DataContext as EmailViewModel;
            var body = (this.DataContext as BulkEmailReviewSubmitViewModel).PersonalizeEmails.Where(x => x.Info.Email.ToLower() == row.Email.ToLower()).Select(x => x.Body).FirstOrDefault();
            var previewWindow = new FormPreviewWindow(body);
            previewWindow.ShowDialog();
        }
        #endregion
    }
}

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorraRo.Enums;
using DorraRo.ViewModel;

namespace DorraRo
{
    /// <summary>
    /// Interaction logic for ContactsList.xaml
    /// </summary>
    public partial class ContactsList : Window
    {
        private readonly ContactsListViewModel model;

        /// <summary>
        /// Picks leads or contacts over the shared ContactsListViewModel; the caller reads the
        /// checked rows of its EmailList when the dialog returns true.
        /// </summary>
        public ContactsList(EmailListEnum type)
        {
            InitializeComponent();
            model = MainViewModel.GetInstance().ContactListViewModel;
            model.EmailType = type;
            DataContext = model;
        }

        /// <summary>
        /// The view model is shared, so a search left from the last time is cleared to match the
        /// empty search box.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            model.SearchQuery = string.Empty;
            model.FillViews();
            model.FillEmails();
        }

        private void comboboxViews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the views while they are refilled selects nothing; that lists nothing new.
            if (comboboxViews.SelectedItem is Models.View view)
            {
                model.CurrentPage = 1;
                model.FillEmailsByextID(view.ExtID);
            }
        }

        private void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            model.SearchQuery = textBoxSearch.Text;
            model.CurrentPage = 1;
            model.FillEmails();
        }

        private void ButtonPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (model.CurrentPage > 1)
            {
                model.CurrentPage--;
                model.FillEmailsByPage();
            }
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            if (model.CurrentPage < model.TotalPages)
            {
                model.CurrentPage++;
                model.FillEmailsByPage();
            }
        }

        /// <summary>
        /// The rows shown are copies of EmailList's rows, which the caller reads and
        /// FillEmailsByPage copies the check from, so the check goes to EmailList's rows with the
        /// same address.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var row = (sender as CheckBox).DataContext as EmailViewModel;
            foreach (var email in model.EmailList.Where(x => x.Email == row.Email))
                email.IsChecked = (sender as CheckBox).IsChecked == true;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using System.Windows;
using System.Windows.Navigation;
using DorraRo.ViewModel;

namespace DorraRo.Parsers
{
    /// <summary>
    /// Interaction logic for BulkEmailMainWindow.xaml
    /// </summary>
    public partial class BulkEmailMainWindow : Window
    {
        /// <summary>
        /// The wizard's frame, started on SelectLeadsPage; the pages navigate it themselves.
        /// </summary>
        public BulkEmailMainWindow()
        {
            InitializeComponent();
            pagesFrame.Navigate(new SelectLeadsPage());
        }

        private void pagesFrame_Navigated(object sender, NavigationEventArgs e)
        {
            progressPagesBar.SetProgress(e.Content);
        }

        /// <summary>
        /// The next run starts with new view models and no signature chosen.
        /// </summary>
        private void BulkEmailMainWindow_Closed(object sender, System.EventArgs e)
        {
            MainViewModel.GetInstance().Dispose();
            BulkEmailInfo.EmailSingature = null;
        }
    }
}

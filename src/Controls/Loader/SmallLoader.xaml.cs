using System.Windows.Controls;

namespace DorraRo.Controls.Loader
{
    /// <summary>
    /// Interaction logic for SmallLoader.xaml
    /// </summary>
    public partial class SmallLoader : UserControl
    {
        /// <summary>
        /// The LoadingAnimation spinner, scaled down to 20 pixels by a Viewbox.
        /// </summary>
        public SmallLoader()
        {
            InitializeComponent();
        }
    }
}

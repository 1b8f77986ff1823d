/*
 * Shows its XAML-defined content; the constructor only loads that markup.
 */
using System.Windows.Controls;

namespace DorraRo.Controls.Loader
{
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }
    }
}

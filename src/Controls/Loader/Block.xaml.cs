using System.Windows.Controls;

namespace DorraRo.Controls.Loader
{
    /// <summary>
    /// Interaction logic for Block.xaml
    /// </summary>
    public partial class Block : UserControl
    {
        /// <summary>
        /// One rounded bar; the loaders rotate eighteen copies of it.
        /// </summary>
        public Block()
        {
            this.InitializeComponent();
        }
    }
}

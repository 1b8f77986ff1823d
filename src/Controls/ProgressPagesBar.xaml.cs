/*
 * Colors the three step bars of a bulk email wizard according to which page is showing: earlier
 * steps green, the current step blue, later steps grey.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorraRo.Controls
{
    /// <summary>
    /// Interaction logic for ProgressPagesBar.xaml
    /// </summary>
    public partial class ProgressPagesBar : UserControl
    {
        /// <summary>
        /// Each brush is parsed once per control from hex. The first is the current-step blue; the
        /// last is the grey for steps not yet reached.
        /// </summary>
        private readonly Brush LoadedProgressColor = new BrushConverter().ConvertFrom("#368bca") as Brush;

        private readonly Brush CompletePageColor = Brushes.LimeGreen;

        private readonly Brush DefaultColor = new BrushConverter().ConvertFrom("#FFE6E6E6") as Brush;

        public ProgressPagesBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Branches on the page's type; any other object leaves every bar as it was. On the review
        /// page no bar is grey, since it is the last step.
        /// </summary>
        public void SetProgress(object curPage)
        {
            if (curPage is SelectLeadsPage)
            {
                SetColorsProgress(LoadedProgressColor,
                    new List<ProgressBar> { SelectLeadsProgress });

                SetColorsProgress(DefaultColor,
                    new List<ProgressBar> { SelectTemplateProgress, ReviewSubmitProgress });
            }
            else if (curPage is BulkEmailSelectTemplates)
            {
                SetColorsProgress(CompletePageColor,
                    new List<ProgressBar> { SelectLeadsProgress });

                SetColorsProgress(LoadedProgressColor,
                    new List<ProgressBar> { SelectTemplateProgress });

                SetColorsProgress(DefaultColor,
                    new List<ProgressBar> { ReviewSubmitProgress });
            }
            else if (curPage is BulkEmailReviewSubmit)
            {
                SetColorsProgress(CompletePageColor,
                    new List<ProgressBar> { SelectLeadsProgress, SelectTemplateProgress });

                SetColorsProgress(LoadedProgressColor,
                    new List<ProgressBar> { ReviewSubmitProgress });
            }
        }

        /// <summary>
        /// The brush fields are shared, so every bar given a color holds the same instance.
        /// </summary>
        private void SetColorsProgress(Brush color, List<ProgressBar> list)
        {
            list.ForEach(x => x.Background = color);
        }
    }
}

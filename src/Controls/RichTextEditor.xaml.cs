using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DorraRo.Utils;

namespace DorraRo.Controls
{
    /// <summary>
    /// Interaction logic for RichTextEditor.xaml
    /// </summary>
    public partial class RichTextEditor : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(RichTextEditor), new PropertyMetadata(string.Empty));

        public string Text
        {
            get { return GetValue(TextProperty) as string; }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty CurrentFontFamilyProperty = DependencyProperty.Register(
            "CurrentFontFamily", typeof(FontFamily), typeof(RichTextEditor), new PropertyMetadata(new FontFamily("Align")));

        /// <summary>
        /// The size is 14 until a selection sets it.
        /// </summary>
        public static readonly DependencyProperty CurrentFontSizeProperty = DependencyProperty.Register(
            "CurrentFontSize", typeof(double), typeof(RichTextEditor), new PropertyMetadata(14d));

        public double CurrentFontSize
        {
            get { return (double)GetValue(CurrentFontSizeProperty); }
            set { SetValue(CurrentFontSizeProperty, value); }
        }

        public FontFamily CurrentFontFamily
        {
            get { return (FontFamily)GetValue(CurrentFontFamilyProperty); }
            set { SetValue(CurrentFontFamilyProperty, value); }
        }

        public RichTextEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the selection's font into CurrentFontFamily and CurrentFontSize.
        /// </summary>
        private void mainRTB_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Over a selection with mixed fonts or sizes, GetPropertyValue returns
                // DependencyProperty.UnsetValue and the cast throws. The catch logs this, and the
                // previous family and size stay.
                CurrentFontFamily = (FontFamily)mainRTB.Selection.GetPropertyValue(TextElement.FontFamilyProperty);

                var fontSize = (double)mainRTB.Selection.GetPropertyValue(TextElement.FontSizeProperty);
                fontSize = fontSize.ConvertToQualifiedDoublePt();

                CurrentFontSize = fontSize;
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("Exception Information", MessageSource.Detail, ex, true);
            }
        }
    }
}

// Small working replacement of AvalonEdit's TextEditor (not AvalonEdit itself): a plain multi-line
// TextBox with the members the add-in uses, in AvalonEdit's XML namespace so its markup compiles.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        private readonly TextBox _textBox = new TextBox
        {
            AcceptsReturn = true,
            AcceptsTab = true,
            TextWrapping = TextWrapping.NoWrap,
            BorderThickness = new Thickness(0)
        };

        public TextEditor()
        {
            Content = _textBox;
            TextArea = new TextArea();
        }

        public string Text
        {
            get => _textBox.Text;
            set => _textBox.Text = value;
        }

        /// <summary>
        /// Only stored: the text is never colored, unlike AvalonEdit, which highlights by this
        /// definition.
        /// </summary>
        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        public TextArea TextArea { get; }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => _textBox.HorizontalScrollBarVisibility;
            set => _textBox.HorizontalScrollBarVisibility = value;
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => _textBox.VerticalScrollBarVisibility;
            set => _textBox.VerticalScrollBarVisibility = value;
        }
    }

    public class TextArea
    {
        public TextView TextView { get; } = new TextView();
    }

    public class TextView
    {
        /// <summary>
        /// Stored only; no link is colored with it here, unlike AvalonEdit.
        /// </summary>
        public Brush LinkTextForegroundBrush { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
    }
}

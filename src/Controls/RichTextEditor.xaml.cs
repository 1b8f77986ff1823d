using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DorraRo.Models;
using DorraRo.Utils;
using HtmlAgilityPack;

namespace DorraRo.Controls
{
    /// <summary>
    /// Interaction logic for RichTextEditor.xaml
    /// </summary>
    public partial class RichTextEditor : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(RichTextEditor), new PropertyMetadata(string.Empty, OnTextChanged));

        /// <summary>
        /// Set while Text and the document are brought in line, so that neither change echoes back
        /// into the other.
        /// </summary>
        private bool isSyncing;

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
        /// A Text set from outside replaces the document.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (RichTextEditor)d;
            if (editor.isSyncing)
                return;
            editor.isSyncing = true;
            editor.mainRTB.Document = ToDocument(e.NewValue as string);
            editor.isSyncing = false;
        }

        /// <summary>
        /// Every edit of the document is written back into Text as HTML.
        /// </summary>
        private void mainRTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isSyncing)
                return;
            isSyncing = true;
            Text = ToHtml(mainRTB.Document);
            isSyncing = false;
        }

        /// <summary>
        /// The HTML as a document of one paragraph: its text with white space collapsed as a
        /// browser shows it, its links, and a line break for each br and before each p or div that
        /// follows other content. Any other tag keeps only its text.
        /// </summary>
        private static FlowDocument ToDocument(string html)
        {
            var page = new HtmlDocument();
            page.LoadHtml(html ?? string.Empty);
            var paragraph = new Paragraph();
            AddInlines(paragraph.Inlines, page.DocumentNode.ChildNodes);
            return new FlowDocument(paragraph);
        }

        private static void AddInlines(InlineCollection inlines, HtmlNodeCollection nodes)
        {
            foreach (HtmlNode node in nodes)
            {
                if (node.NodeType == HtmlNodeType.Text)
                {
                    inlines.Add(new Run(HtmlEntity.DeEntitize(Regex.Replace(node.InnerText, @"[ \t\r\n\f]+", " "))));
                }
                else if (node.Name == "br")
                {
                    inlines.Add(new LineBreak());
                }
                else if (node.Name == "a")
                {
                    var link = new Hyperlink { NavigateUri = new Uri(node.GetAttributeValue("href", string.Empty), UriKind.RelativeOrAbsolute) };
                    inlines.Add(link);
                    AddInlines(link.Inlines, node.ChildNodes);
                }
                else
                {
                    if ((node.Name == "p" || node.Name == "div") && inlines.Count > 0)
                        inlines.Add(new LineBreak());
                    AddInlines(inlines, node.ChildNodes);
                }
            }
        }

        /// <summary>
        /// The document as HTML: its text encoded, its links as a, and br for each line break and
        /// between paragraphs. Empty lines before the first text are dropped, so an empty document
        /// gives an empty text.
        /// </summary>
        private static string ToHtml(FlowDocument document)
        {
            var html = new StringBuilder();
            for (TextPointer position = document.ContentStart; position != null; position = position.GetNextContextPosition(LogicalDirection.Forward))
            {
                switch (position.GetPointerContext(LogicalDirection.Forward))
                {
                    case TextPointerContext.Text:
                        html.Append(WebUtility.HtmlEncode(position.GetTextInRun(LogicalDirection.Forward)));
                        break;
                    case TextPointerContext.ElementStart:
                        var element = position.GetAdjacentElement(LogicalDirection.Forward);
                        if (element is Hyperlink link)
                            html.AppendFormat("<a href=\"{0}\">", WebUtility.HtmlEncode(link.NavigateUri?.OriginalString));
                        else if (element is LineBreak || element is Paragraph && html.Length > 0)
                            html.Append("<br/>");
                        break;
                    case TextPointerContext.ElementEnd:
                        if (position.GetAdjacentElement(LogicalDirection.Forward) is Hyperlink)
                            html.Append("</a>");
                        break;
                }
            }
            return html.ToString();
        }

        /// <summary>
        /// Asks for a link, prefilled with the selected text, and puts it in place of the
        /// selection. Without a text to display, the link shows its address.
        /// </summary>
        private void ButtonHyperlink_Click(object sender, RoutedEventArgs e)
        {
            var model = new HyperlinkModel { Text = mainRTB.Selection.Text };
            if (new RTBHyperlinkWindow(model) { Owner = Window.GetWindow(this) }.ShowDialog() != true)
                return;
            mainRTB.Selection.Text = string.IsNullOrEmpty(model.Text) ? model.UrI.OriginalString : model.Text;
            new Hyperlink(mainRTB.Selection.Start, mainRTB.Selection.End) { NavigateUri = model.UrI };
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

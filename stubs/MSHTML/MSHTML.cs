// Plain stand-in of the few MSHTML interfaces (Internet Explorer's document object model) that the
// add-in casts a WebBrowser document to. Not MSHTML itself: only the members the add-in calls.
namespace MSHTML
{
    public interface IHTMLElement
    {
        string innerHTML { get; set; }
    }

    public interface IHTMLDocument2
    {
        string designMode { get; set; }

        IHTMLElement body { get; }
    }

    public interface IHTMLScriptElement
    {
        string src { get; set; }

        string text { get; set; }
    }
}

// Plain stand-in of Add-in Express's Outlook pane form (not Add-in Express itself): a WinForms Form
// that the forms manager shows inside the host.
namespace AddinExpress.OL
{
    public class ADXOlForm : System.Windows.Forms.Form
    {
    }
}

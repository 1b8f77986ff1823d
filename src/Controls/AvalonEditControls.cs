// FormAddTemplate.cs and FormBulkEmails.cs import DorraRo.Controls.AvalonEditControls but use
// nothing from it; this declaration only makes the namespace exist.
namespace DorraRo.Controls.AvalonEditControls
{
}

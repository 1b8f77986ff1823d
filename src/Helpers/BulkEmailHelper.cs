/*
 * Holds one static, settable reference to the bulk email main window.
 */
using DorraRo.Models;
using DorraRo.Parsers;

namespace DorraRo.Helpers
{
    public static class BulkEmailHelper
    {
        public static BulkEmailMainWindow MainWindow { get; set; }
    }
}

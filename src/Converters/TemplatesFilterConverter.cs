using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DorraRo.Converters
{
    /// <summary>
    /// Gives the templates whose name contains the search text, ignoring case; all of them while
    /// the text is empty. Bindings are the templates and the search text in that order.
    /// </summary>
    public class TemplatesFilterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var templates = values[0] as IEnumerable<Template>;
            var text = values[1] as string;
            if (templates == null || string.IsNullOrEmpty(text))
                return templates;
            return templates.Where(x => x.Name != null && x.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

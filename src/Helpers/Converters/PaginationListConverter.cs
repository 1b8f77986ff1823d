/*
 * Turns a bound template collection, a page number and a page size into the visible templates on
 * that page, as a WPF multi-binding converter that only converts one way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DorraRo.Models;

namespace DorraRo.Helpers.Converters
{
    public class PaginationListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or an unset first binding gives an empty collection; values[1] and
            // values[2] are cast straight to int, so both must be set.
            if (values == null || values[0] == null)
                return new ObservableCollection<TemplateUI>();
            var size = (int)values[2];
            var visibleItemCollection = (values[0] as ObservableCollection<TemplateUI>).Where(x => x.Visibility);
            var outputCollection = visibleItemCollection.ToList();
            return GetPage((int)values[1], outputCollection, size);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static List<TemplateUI> GetPage(int page, List<TemplateUI> list, int size)
        {
            if (page <= 1)
                return list?.Take(size).ToList();
            // Pages are 1-based: page 3 with size 10 skips 20 items and returns items 21 to 30,
            // and page 0 or below is treated as page 1.
            var skip = (page - 1) * size;
            return list?.Skip(skip).Take(size).ToList();
        }
    }
}

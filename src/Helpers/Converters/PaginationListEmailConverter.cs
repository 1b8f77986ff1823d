/*
 * Pages a bound collection of email view models for a WPF multi-binding: it drops items whose
 * Visibility is false, then returns one page, given the page number and page size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DorraRo.Models;
using DorraRo.ViewModel;

namespace DorraRo.Helpers.Converters
{
    public class PaginationListEmailConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or an unset first binding returns an empty collection; values[1] and
            // values[2] are cast straight to int and must hold ints.
            if (values == null || values[0] == null)
                return new ObservableCollection<EmailViewModel>();
            var size = (int)values[2];
            var visibleItemCollection = (values[0] as ObservableCollection<EmailViewModel>).Where(x => x.Visibility);
            var outputCollection = visibleItemCollection.ToList();
            return GetPage((int)values[1], outputCollection, size);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static List<EmailViewModel> GetPage(int page, List<EmailViewModel> list, int size)
        {
            if (page <= 1)
                return list?.Take(size).ToList();
            // Page numbers start at 1: page 2 with size 25 skips 25 and returns up to 25 items, so
            // a page past the end returns an empty list.
            var skip = (page - 1) * size;
            return list?.Skip(skip).Take(size).ToList();
        }
    }
}

/*
 * A search box with a watermark that filters a bound list of items in place, by setting each
 * item's Visibility property through reflection. Pressing Enter or the search button runs the
 * filter. An empty query shows every item. Otherwise, an item is shown when one of its string
 * properties contains the query, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorraRo.Controls
{
    /// <summary>
    /// Interaction logic for SearchBoxControl.xaml
    /// </summary>
    public partial class SearchBoxControl : UserControl
    {
        /// <summary>
        /// Each item must have a public property named Visibility that accepts a bool, or a value
        /// Convert.ChangeType can make from a bool; otherwise the property lookups come back null
        /// and the filter throws.
        /// </summary>
        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<object>), typeof(SearchBoxControl));

        /// <summary>
        /// The search text box, as a property so that bindings such as TextBox.Text can reach it.
        /// </summary>
        public TextBox TextBox { get { return SearchTextBox; } }



        public SearchBoxControl()
        {
            InitializeComponent();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            WaterMark.Visibility = string.IsNullOrEmpty((sender as TextBox).Text) ? Visibility.Visible : Visibility.Hidden;

            // On losing focus, only the first item is made visible again; the others keep whatever
            // the last search set.
            if (ItemsSource != null)
            {
                if (ItemsSource.Count() != 0)
                {
                    var item = ItemsSource.First();
                    var property = item.GetType().GetProperty("Visibility");

                    property.SetValue(item, Convert.ChangeType(true, property.PropertyType));
                }
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            var value = TextBox.Text;

            if (ItemsSource != null && ItemsSource.Count() > 0)
            {
                if (string.IsNullOrEmpty(value))
                {
                    // Here true is set as is, without conversion, so this path needs the
                    // Visibility property to be a bool.
                    ItemsSource.ToList().ForEach(x => x.GetType().GetProperty("Visibility").SetValue(x, true, null));
                }
                else
                {
                    ItemsSource.ToList().ForEach(x =>
                    {
                        // Every public string property but Body is tried in reflection order. The
                        // first case-insensitive match shows the item and ends its scan, and each
                        // non-match hides it.
                        List<PropertyInfo> info = x.GetType().GetProperties().Where(y => y.PropertyType == typeof(string)).ToList();

                        foreach (PropertyInfo prop in info)
                        {
                            var propValue = prop.GetValue(x);
                            var propVisibility = x.GetType().GetProperty("Visibility");
                            // A null value or the Body is skipped, and the scan goes on with the
                            // next property.
                            if (propValue == null || prop.Name == "Body") continue;

                            // Both sides are lowercased, so a query of BET matches a Subject of
                            // beta.
                            if ((propValue as string).ToLower().Contains(value.ToLower()))
                            {
                                propVisibility.SetValue(x, Convert.ChangeType(true, propVisibility.PropertyType));
                                // Returns from the lambda only, ending this item's scan; ForEach
                                // goes on with the next item.
                                return;
                            }
                            else
                            {
                                // An item whose non-null strings all miss ends up hidden. An item
                                // with no string to test keeps its earlier state.
                                propVisibility.SetValue(x, Convert.ChangeType(false, propVisibility.PropertyType));
                            }
                        }
                    });
                }
            }


        }

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Passes null for both arguments, which the search handler does not read.
            if (e.Key == Key.Return)
                SearchButton_Click(null, null);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            WaterMark.Visibility = string.IsNullOrEmpty((sender as TextBox).Text) ? Visibility.Visible : Visibility.Hidden;
        }
    }
}

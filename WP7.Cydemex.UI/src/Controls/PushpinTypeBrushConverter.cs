/*
 * Turns a bound value into a brush by looking up an application resource named after the value,
 * falling back to a fixed default colour; only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WP7.Cydemex.UI.Controls {
    public class PushpinTypeBrushConverter : IValueConverter {

        public static Brush DefaultBrush;

        static PushpinTypeBrushConverter() {
            DefaultBrush = new SolidColorBrush(Color.FromArgb(255, 55, 132, 223));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A value of "Shop" gives the key "ShopBrush".
            string key = String.Format("{0}Brush", value);
            // When the lookup yields null, DefaultBrush is returned instead.
            return Application.Current.Resources[key] ?? DefaultBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}

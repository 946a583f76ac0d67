/*
 * WPF converter that reformats a date string using a format passed as ConverterParameter; other
 * inputs fall back to ToString.
 */
using System;
using System.Windows.Data;

namespace MeetCommon.Tools {
    [ValueConversion(typeof(object), typeof(string))]
    public class DateTimeFormattingBindConverter : IValueConverter {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string strFormatArg = parameter as string;
            string strDateArg = value as string;
            if (strFormatArg != null && strDateArg != null) {
                // Parsing uses the current culture, not culture; unparsable text throws
                // FormatException.
                return DateTime.Parse(strDateArg).ToString(strFormatArg);
            }
            // A null value throws here.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
        #endregion
    }
}

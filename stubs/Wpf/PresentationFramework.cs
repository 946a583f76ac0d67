// Stand-in for WPF's PresentationFramework, for the tests under Mono, which has no WPF. Mono's WCF
// finds a client contract by its configuration name by loading every type of MeetCommon, and two
// of them, the converters, name these WPF types. With this assembly beside the tests those types
// load; nothing of WPF runs.
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ValueConversionAttribute : Attribute
    {
        public ValueConversionAttribute(Type sourceType, Type targetType)
        {
        }
    }
}

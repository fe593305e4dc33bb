/*
 * Returns true when the bound MyListFilters value, cast to int, equals the tab number given as the
 * converter parameter.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class MyListTabIsSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myListFilters = (MyListFilters)value;
                // For example, parameter "1" with a filter value of 1 gives true. Text that does
                // not parse leaves tab at 0.
                int.TryParse(parameter.ToString(), out var tab);
                return (int)myListFilters == tab;
            }
            catch (Exception x)
            {
                x.LogException();
                // A null parameter or a wrong value type is logged and treated as not selected.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

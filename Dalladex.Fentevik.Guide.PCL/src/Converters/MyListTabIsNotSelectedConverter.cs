/*
 * Returns true when the bound MyListFilters value differs from the tab number in the parameter,
 * the inverse of MyListTabIsSelectedConverter.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class MyListTabIsNotSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myListFilters = (MyListFilters)value;
                // An unparsable parameter leaves tab at 0, so only the filter with value 0 gives
                // false.
                int.TryParse(parameter.ToString(), out var tab);
                return (int)myListFilters != tab;
            }
            catch (Exception x)
            {
                x.LogException();
                // On error it returns false, as MyListTabIsSelectedConverter does, so the two are
                // not inverses after a failure.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

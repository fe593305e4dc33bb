/*
 * Compares the bound MyListFilters value with the tab number given as the converter parameter. It
 * returns the "TabSelectedTextColor" resource for a match and "TabNotSelectedTextColor" otherwise.
 * Its logic is identical to MyListTabTextColorConverter.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class MyListTabColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myListFilters = (MyListFilters)value;
                // An unparsable parameter leaves tab at 0, so the filter whose value is 0 counts
                // as selected. A null parameter throws here and ends in the catch.
                int.TryParse(parameter.ToString(), out var tab);
                return (int)myListFilters == tab ? (Color)Application.Current.Resources["TabSelectedTextColor"] : (Color)Application.Current.Resources["TabNotSelectedTextColor"];
            }
            catch (Exception x)
            {
                x.LogException();
                // The fallback colour lookup sits outside any try, so a missing resource key would
                // escape.
                return (Color)Application.Current.Resources["TabNotSelectedTextColor"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

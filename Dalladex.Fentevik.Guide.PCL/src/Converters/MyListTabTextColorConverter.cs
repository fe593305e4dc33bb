/*
 * Picks the tab label colour from application resources. "TabSelectedTextColor" is used when the
 * bound MyListFilters value equals the parameter's tab number, and "TabNotSelectedTextColor"
 * otherwise.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class MyListTabTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myListFilters = (MyListFilters)value;
                // An unparsable parameter leaves tab at 0, so the filter with value 0 would show
                // as selected.
                int.TryParse(parameter.ToString(), out var tab);
                return (int)myListFilters == tab ? (Color)Application.Current.Resources["TabSelectedTextColor"] : (Color)Application.Current.Resources["TabNotSelectedTextColor"];
            }
            catch (Exception x)
            {
                x.LogException();
                // This lookup is not guarded, so a missing "TabNotSelectedTextColor" key would
                // throw out of the converter.
                return (Color)Application.Current.Resources["TabNotSelectedTextColor"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

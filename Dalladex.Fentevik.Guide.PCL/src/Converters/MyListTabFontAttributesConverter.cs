/*
 * Makes the label of the tab matching the current MyListFilters value bold and leaves the others
 * plain.
 */
using System;
using System.Globalization;

using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.ViewModel.MyEvents;

using Xamarin.Forms;

namespace Dalladex.Fentevik.Guide.PCL.Converters
{
    public class MyListTabFontAttributesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myListFilters = (MyListFilters)value;
                // The parameter is the tab's number. For example, parameter "2" with a filter
                // value of 2 gives Bold. An unparsable parameter leaves tab at 0.
                int.TryParse(parameter.ToString(), out var tab);
                return (int)myListFilters == tab ? FontAttributes.Bold : FontAttributes.None;
            }
            catch (Exception x)
            {
                x.LogException();
                // A null parameter or a value that is not a MyListFilters ends here, showing the
                // tab as not bold.
                return FontAttributes.None;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Joins the first two bound values into one display string, with a blank line between them;
 * converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace DPSecureApp.Pages.NewSettings
{
    public class MultiBindingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Each element is cast to string, so a bound value of any other type throws here.
            string conciseTimeLapseItem = (string)values[0];
            string conciseReocordItem = (string)values[1];

            return conciseTimeLapseItem + " \n\n" + conciseReocordItem;
        }
        public object[] ConvertBack(Object values, Type[] targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

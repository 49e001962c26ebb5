/*
 * Turns a binding's validation error collection into the text to display. It returns the first
 * error's content, or an empty string when there are no errors. Any value that is not such a
 * collection, null included, is passed back unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace Environmental_DustTrak_Checkout.Converters
{
    public class ValidationConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ReadOnlyObservableCollection<ValidationError> validationErrors = value as ReadOnlyObservableCollection<ValidationError>;

            if (validationErrors == null)
            {
                return value;
            }

            if (validationErrors.Count > 0)
            {
                return validationErrors[0].ErrorContent;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Conversion works in one direction only, so a binding that pushes a value back through
        /// this converter gets an exception.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

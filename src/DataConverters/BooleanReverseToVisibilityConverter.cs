/*
 * WPF value converters that turn bound booleans, integer status codes and dates into negated
 * values, visibilities, color names, status labels and short date strings. Only
 * BooleanReverseConverter, StatusToName and DateConverter convert back; the other three throw
 * NotSupportedException in ConvertBack.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace AiVideoSystem.DataConverters
{
    public class BooleanReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so Convert and ConvertBack behave the same; non-bool
            // values, null included, pass through unchanged.
            if (value is bool)
                return !(bool)value;
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            return value;
        } 
    }
    /// <summary>
    /// 布尔值到可视化转换
    /// </summary>
    public class BooleanReverseToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool))
                return value;
            // false shows the element and true collapses it.
            return !(bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
	
	public class StatusToColor:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-int input, null included, gives Red, the same as status 2.
            if (!(value is int))
                return "Red";
            // Returns color names as strings: 1 is Green, 2 is Red and 3 is Yellow, and any other
            // int, such as 0, gives DarkGray.
            switch ((int)value)
            {
                case 1:
                        return "Green";
                case 3:
                        return "Yellow";
                case 2:
                        return "Red";
                default:
                        return "DarkGray";
            }
            
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class StatusToName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes without a type check, so a null or non-int value throws.
            switch ((int)value)
            {
                case 1:
                    return "正常";
                case 2:
                    return "断线";
                case 3:
                    return "检修";
                default:
                    return "停用";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strStatus = value as string;
            // The inverse of Convert for the three named states. "停用" and any other text give 0,
            // so status 5 shows as "停用" and converts back as 0.
            switch (strStatus)
            {
                case "正常":
                    return 1;
                case "断线":
                    return 2;
                case "检修":
                    return 3;
                default:
                    return 0;
            }
        }
    }
    public class CheckedToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only true gives Blue; false and non-bool values give WhiteSmoke.
            if (!(value is bool))
                return "WhiteSmoke";
            bool bChecked = (bool)value;
            if (!bChecked)
                return "WhiteSmoke";
            return "Blue";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    public class DateConverter : IValueConverter
    {
        #region IValueConverter Members  
        // convert the datetime to date type   
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-DateTime value throws on the unbox. ToShortDateString uses the current
            // thread culture, not the culture argument, and drops the time of day.
            DateTime dt = (DateTime)value;
            return dt.ToShortDateString();
        }
        // convert the date type back to datetime type   
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // chek value   
            string strDate = value as string;
            DateTime resultDateTime;
            // Parses with the current culture, so a date shown by Convert parses back as midnight
            // of that day.
            if (DateTime.TryParse(strDate, out resultDateTime))
            {
                return resultDateTime;
            }
            // return a dependency property value if can't get value from the source   
            return DependencyProperty.UnsetValue;
        }
        #endregion
    }
}

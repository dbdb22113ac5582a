/*
 * Maps an integer device status to a color name for WPF bindings: 1 gives Green, 3 gives Yellow, 2
 * gives Red, and any other integer gives DarkGray. The mapping only works one way.
 */
using System;
using System.Windows.Data;

namespace AiVideoSystem.Controller
{
    /// <summary>
    /// 状态和颜色转换
    /// </summary>
    public class StatusToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a boxed int, including null, falls through to Red, the same
            // color as status 2.
            if (value is int)
            {
                switch ((int)value)
                {
                    case 1:
                        return "Green";
                    case 3: //低电量
                        return "Yellow";
                    case 2://故障
                        return "Red";
                    default:
                        return "DarkGray";
                }
            }
            else
            {
                return "Red";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        }
}

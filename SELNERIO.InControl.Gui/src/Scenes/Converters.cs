/*
 * WPF value converters that turn a device type or a scene command type into Visibility by matching
 * the bound value against a pipe-separated list of enum names given as the converter parameter. A
 * match gives Visible, anything else leaves Collapsed. ConvertBack returns null in both.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SELNERIO.InControl.Gui.Scenes
{
    #region DeviceTypeToVisibilityConverter
    public class DeviceTypeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Plain entries show on the first match; "!" entries show when the value differs, but one
        /// equal negated entry collapses the whole result. For "!A|!B", value C is Visible and B is
        /// Collapsed; for "!A|B", B is Visible and A is Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility retVal = Visibility.Collapsed;
            // A null value returns before the parameter is read; otherwise parameter must be
            // non-null.
            if (value == null)
                return retVal;

            //Applied to strings only : seperator - "|" pipe 
            var strings = parameter.ToString().Split('|');

            //Loop for string
            foreach (var singleString in strings)
            {
                bool flipLogic = false;
                string parameterString = singleString;
                if (parameterString.StartsWith("!"))
                {
                    //we are going to flip the logic.
                    flipLogic = true;
                    // Replace strips every "!" in the entry, not just the leading one.
                    parameterString = parameterString.Replace("!", "");
                }

                // Enum.Parse throws on any entry that is not a DeviceType member name, and the
                // match is case-sensitive.
                SELNERIO.HA.DeviceController.Common.DeviceType ctrlType = (SELNERIO.HA.DeviceController.Common.DeviceType)Enum.Parse(typeof(SELNERIO.HA.DeviceController.Common.DeviceType), parameterString);

                if (flipLogic == false && (HA.DeviceController.Common.DeviceType)value == ctrlType)
                {
                    retVal = Visibility.Visible;
                    break; // break out of the loop, we have found a match.
                }
                else if (flipLogic == true && (HA.DeviceController.Common.DeviceType)value != ctrlType)
                {
                    retVal = Visibility.Visible;
                }// just because ONE doesn't match doesn't mean collapse. We have to keep looking through the values.
                else if (flipLogic == true)
                {
                    return Visibility.Collapsed;
                }

            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    #endregion

    #region CommandTypeToVisibilityConverter
    public class CommandTypeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Unlike the device-type converter, value is not checked for null and entries have no "!"
        /// negation; an entry like "!X" makes Enum.Parse throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility retVal = Visibility.Collapsed;

            var strings = parameter.ToString().Split('|');
            foreach (var singleString in strings)
            {
                SELNERIO.Common.SceneCommandType ctrlType = (SELNERIO.Common.SceneCommandType)Enum.Parse(typeof(SELNERIO.Common.SceneCommandType), singleString);
                if ((SELNERIO.Common.SceneCommandType)value == ctrlType)
                {
                    retVal = Visibility.Visible;
                    break;
                }
            }
            
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    #endregion
}

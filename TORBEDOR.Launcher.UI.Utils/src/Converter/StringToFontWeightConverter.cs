using System;
using System.Windows;
using System.Windows.Data;

namespace TORBEDOR.Launcher.UI.Utils.Converter
{
    /// <summary>
    /// Custom <see cref="IValueConverter"/> implementation to convert a <see cref="string"/> to a <see cref="FontWeight"/>
    /// </summary>
    public class StringToFontWeightConverter : IValueConverter
    {
        /// <summary>
        /// Convert a <see cref="string"/> to a <see cref="FontWeight"/>
        /// </summary>
        /// <param name="value">The bold <see cref="string"/> attribute</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameters</param>
        /// <param name="culture">The culture information</param>
        /// <returns>The corresponding font weight</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Matching is case-sensitive: "bold", null or any unlisted name gives Normal, and
            // "Normal" is listed only for clarity.
            return value?.ToString() switch
            {
                "Bold" => FontWeights.Bold,
                "ExtraBold" => FontWeights.ExtraBold,
                "Normal" => FontWeights.Normal,
                "Light" => FontWeights.Light,
                _ => FontWeights.Normal
            };
        }

        /// <summary>
        /// Convert a <see cref="FontWeight"/> to a <see cref="string"/>
        /// </summary>
        /// <param name="value">The corresponding font weight</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameters</param>
        /// <param name="culture">The culture information</param>
        /// <returns>The <see cref="string"/> value indicating if a font weight has set bold text</returns>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The value must be a FontWeight, since a null or other type throws on unboxing. The
            // result gives names such as "Bold", which Convert maps back.
            return ((FontWeight)value).ToString();
        }
    }
}

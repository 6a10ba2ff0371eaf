using System.Linq;
using System.Text.RegularExpressions;

namespace TORBEDOR.Launcher.Util.Extensions
{
    /// <summary>
    /// String helpers for product, plug-in and file names.
    /// </summary>
    public static class StringExtensions
    {
        private static readonly Regex TrailingVersion = new Regex(@"[\s_\-]*[vV]?\d+(\.\d+)*\s*$");
        private static readonly Regex CompanyInitials = new Regex(@"^[A-Z]{2,}[ .]+(?=\S)");
        private static readonly Regex FileVersion = new Regex(@"\d+(\.\d+){1,3}");

        /// <summary>
        /// Removes a trailing version, e.g. "Studio 2.1" gives "Studio".
        /// </summary>
        public static string RemoveVersion(this string value)
        {
            return value == null ? null : TrailingVersion.Replace(value, string.Empty);
        }

        /// <summary>
        /// Removes leading company initials (a word of capitals), e.g. "TORBEDOR Activities" gives "Activities".
        /// </summary>
        public static string RemoveCompanyInitials(this string value)
        {
            return value == null ? null : CompanyInitials.Replace(value, string.Empty);
        }

        /// <summary>
        /// The version in a file name, e.g. "Product_1.2.3.msi" gives "1.2.3"; empty when there is none.
        /// </summary>
        public static string GetVersionFromFile(this string fileName)
        {
            if (fileName == null)
            {
                return string.Empty;
            }

            var name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            return FileVersion.Matches(name).Cast<Match>().LastOrDefault()?.Value ?? string.Empty;
        }

        /// <summary>
        /// Upper-cases the first letter.
        /// </summary>
        public static string FirstLetterToCapital(this string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Cuts the text to <paramref name="maxLength"/> characters and appends the placeholder when it is longer.
        /// </summary>
        public static string CutStringAndAddPlaceholder(this string value, int maxLength, string placeholder = "...")
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength) + placeholder;
        }
    }
}

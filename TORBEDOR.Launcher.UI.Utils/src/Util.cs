using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Resources;

namespace TORBEDOR.Launcher.UI.Utils
{
    /// <summary>
    /// General UI utility extension methods
    /// </summary>
    internal static class Util
    {
        /// <summary>
        /// Manually converts an <see cref="ImageSource"/> to an <see cref="Icon"/> with help of an .NET stream conversion to avoid security issues in the PresentationCore.dll
        /// see: https://learn.microsoft.com/de-de/dotnet/api/system.windows.media.imageconverter.convert?redirectedfrom=MSDN&view=windowsdesktop-7.0#System_Windows_Media_ImageConverter_Convert_System_Object_System_Type_
        /// </summary>
        /// <param name="imageSource">Source of the icon/image</param>
        /// <returns>The resulting icon</returns>
        /// <exception cref="ArgumentException">Thrown when the resource path of the image could not be resolved</exception>
        public static Icon ToIcon(this ImageSource imageSource)
        {
            if (imageSource == null)
            {
                return null;
            }

            // ToString must return an absolute URI such as a pack URI, otherwise the Uri
            // constructor throws before any lookup.
            StreamResourceInfo streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri(imageSource.ToString()));

            // An unresolved resource is reported as ArgumentException rather than handed on as a
            // null Icon. Only a null source returns null.
            if (streamResourceInfo == null)
            {
                throw new ArgumentException($"The supplied image source '{imageSource}' could not be resolved.");
            }

            // The resource stream is disposed when the method returns, after the Icon has been
            // constructed from it.
            using var stream = streamResourceInfo.Stream;
            return new Icon(stream);
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TORBEDOR.Launcher.UI.Utils.Converter
{
    /// <summary>
    /// Custom <see cref="IValueConverter"/> implementation to convert a <see cref="System.Drawing.Bitmap"/> to a <see cref="BitmapImage"/>
    /// </summary>
    public class BitmapToBitmapImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert a <see cref="System.Drawing.Bitmap"/> to a <see cref="BitmapImage"/>
        /// </summary>
        /// <param name="value">The <see cref="System.Drawing.Bitmap"/></param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameters</param>
        /// <param name="culture">The culture information</param>
        /// <returns>The resulting <see cref="BitmapImage"/></returns>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // A request for a Bitmap or for the static Nullable type yields null instead of an
            // image.
            if (targetType == typeof(System.Drawing.Bitmap) || targetType == typeof(Nullable))
            {
                return null;
            }

            // A non-Bitmap value throws InvalidCastException here. A null value passes the cast
            // and returns null below.
            Bitmap sourceBitmap = (Bitmap)value;

            if (sourceBitmap == null)
            {
                return null;
            }

            using MemoryStream memoryStream = new MemoryStream();
            // The bitmap is re-encoded as PNG and rewound so BitmapImage decodes from the start.
            sourceBitmap.Save(memoryStream, ImageFormat.Png);
            memoryStream.Position = 0;

            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the stream can be disposed once the
            // method returns.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = memoryStream;
            // Setting both sizes always decodes to 100x100, stretching images that are not square.
            bitmapImage.DecodePixelHeight = 100;
            bitmapImage.DecodePixelWidth = 100;
            bitmapImage.EndInit();
            // Freezing makes the image immutable and usable from threads other than the one that
            // created it.
            bitmapImage.Freeze();

            memoryStream.Close();
            memoryStream.Dispose();

            return bitmapImage;
        }

        /// <summary>
        /// Convert an <see cref="BitmapImage"/> to a <see cref="Bitmap"/>
        /// </summary>
        /// <param name="value">The <see cref="BitmapImage"/></param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameters</param>
        /// <param name="culture">The culture information</param>
        /// <returns>The resulting <see cref="Bitmap"/></returns>
        public object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            using var memoryStream = new MemoryStream();
            BitmapImage bitmapImage = (BitmapImage)value;

            if (bitmapImage == null)
            {
                return null;
            }

            // Frames are re-encoded as BMP so System.Drawing can read them back.
            BmpBitmapEncoder encoder = new()
                { Frames = { BitmapFrame.Create(bitmapImage) } };
            encoder.Save(memoryStream);

            using var bitmap = new Bitmap(memoryStream);
            // A Bitmap built from a stream needs that stream for its whole lifetime. The copy
            // detaches from it before the stream is disposed.
            var copy = new Bitmap(bitmap);
            memoryStream.Close();
            memoryStream.Dispose();

            return copy;
        }
    }
}

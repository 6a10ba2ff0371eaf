using System;
using System.IO;
using System.Net;
using System.Threading;
using TORBEDOR.Launcher.Util.Exceptions;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util
{
    /// <summary>
    /// Downloads files into a target folder, through a proxy when one is given.
    /// </summary>
    public class DownloadUtil
    {
        private const int BufferSize = 81920;

        private readonly string _targetDirectory;
        private readonly WebProxy _webProxy;

        /// <summary>
        /// Creates the utility for a target folder.
        /// </summary>
        /// <param name="targetDirectory">Folder the files are saved in (created when missing).</param>
        /// <param name="webProxy">Proxy to download through, or null for none.</param>
        public DownloadUtil(string targetDirectory, WebProxy webProxy)
        {
            _targetDirectory = targetDirectory;
            _webProxy = webProxy;
        }

        /// <summary>
        /// Tells whether the file was downloaded already.
        /// </summary>
        public bool FileExists(string fileName)
        {
            return File.Exists(Path.Combine(_targetDirectory, fileName));
        }

        /// <summary>
        /// The file downloaded already, or null when it is missing.
        /// </summary>
        public FileInfo GetExistingFileInfo(string fileName)
        {
            var fileInfo = new FileInfo(Path.Combine(_targetDirectory, fileName));
            return fileInfo.Exists ? fileInfo : null;
        }

        /// <summary>
        /// Downloads the file, reporting progress in percent.
        /// </summary>
        /// <returns>The downloaded file, or null when the download was cancelled (the part is deleted).</returns>
        /// <exception cref="DownloadException">The download failed.</exception>
        public FileInfo DownloadFile(Uri uri, string fileName, Action<byte> progress, CancellationToken cancellationToken)
        {
            var filePath = Path.Combine(_targetDirectory, fileName);
            Directory.CreateDirectory(_targetDirectory);

            try
            {
                var request = WebRequest.Create(uri);
                if (_webProxy != null)
                {
                    request.Proxy = _webProxy;
                }

                using (cancellationToken.Register(request.Abort))
                using (var response = request.GetResponse())
                using (var source = response.GetResponseStream())
                using (var target = File.Create(filePath))
                {
                    var length = response.ContentLength;
                    var buffer = new byte[BufferSize];
                    var received = 0L;
                    var lastPercent = -1;
                    int count;
                    progress?.Invoke(0);

                    while (!cancellationToken.IsCancellationRequested && (count = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, count);
                        received += count;
                        var percent = length > 0 ? (int)(received * 100 / length) : 0;
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            progress?.Invoke((byte)percent);
                        }
                    }
                }
            }
            catch (Exception exception) when (!cancellationToken.IsCancellationRequested && (exception is WebException || exception is IOException))
            {
                DeleteFile(filePath);
                LogHelper.LogError($"Download of {uri} failed: {exception.Message}");
                throw new DownloadException($"Download of {fileName} failed: {exception.Message}", exception);
            }
            catch (Exception) when (cancellationToken.IsCancellationRequested)
            {
                // the abort of the request ends here
            }

            if (cancellationToken.IsCancellationRequested)
            {
                LogHelper.LogInformation($"Download of {uri} cancelled.");
                DeleteFile(filePath);
                return null;
            }

            return new FileInfo(filePath);
        }

        private static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}

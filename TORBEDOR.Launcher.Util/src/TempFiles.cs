using System;
using System.IO;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util
{
    /// <summary>
    /// The launcher's temp folder (downloads per product release, updater files, roll-out kits).
    /// </summary>
    public static class TempFiles
    {
        private const string TempFolderName = "TORBEDOR.Launcher";

        /// <summary>
        /// The launcher's folder under the user's temp path.
        /// </summary>
        public static string GetTempFolderPath()
        {
            return Path.Combine(Path.GetTempPath(), TempFolderName);
        }

        /// <summary>
        /// Creates (when missing) and returns &lt;temp&gt;/&lt;subDirectory&gt;/&lt;productName&gt;/&lt;folderName&gt;.
        /// </summary>
        public static string GetTempReleaseFolder(string subDirectory, string productName, string folderName)
        {
            var path = Path.Combine(GetTempFolderPath(), subDirectory ?? string.Empty, productName, folderName);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Deletes everything inside the folder; with <paramref name="deleteDirectory"/> the folder itself too.
        /// Files still in use are left and logged.
        /// </summary>
        public static void DeleteTempDirectory(string path, bool deleteDirectory = false)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            try
            {
                if (deleteDirectory)
                {
                    Directory.Delete(path, true);
                    return;
                }

                foreach (var file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }

                foreach (var directory in Directory.GetDirectories(path))
                {
                    Directory.Delete(directory, true);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                LogHelper.LogWarning($"Temp folder {path} could not be deleted completely: {exception.Message}");
            }
        }

        /// <summary>
        /// Deletes the files in the folder and its subfolders; the folders stay.
        /// Files still in use are left and logged.
        /// </summary>
        public static void DeleteTempFiles(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    LogHelper.LogWarning($"Temp file {file} could not be deleted: {exception.Message}");
                }
            }
        }
    }
}

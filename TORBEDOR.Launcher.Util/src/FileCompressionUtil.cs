/*
 * Wraps ZipFile in thread-pool tasks so callers can await them without blocking. ExtractArchive
 * rebuilds the archive's folder tree under an absolute root. CreatingArchive zips a folder's
 * contents into one named archive, deleting an older one first.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util
{
    /// <summary>
    /// Extracts and creates zip archives.
    /// </summary>
    public class FileCompressionUtil
    {
        private const string ArchiveExtension = ".zip";

        /// <summary>
        /// Extracts the archive into the folder; existing files are overwritten.
        /// </summary>
        public Task ExtractArchive(string archivePath, string destinationDirectory)
        {
            return Task.Run(() =>
            {
                // Resolving once makes every entry path absolute, whatever the working directory
                // is when the task runs.
                var root = Path.GetFullPath(destinationDirectory);
                Directory.CreateDirectory(root);
                using (var archive = ZipFile.OpenRead(archivePath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var target = Path.Combine(root, entry.FullName);
                        // An entry with an empty Name ends in a slash and stands for a folder, so
                        // only the folder is created and empty folders survive.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }

                        // Entries may list files before their folders, so the parent folder is
                        // created first.
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
            });
        }

        /// <summary>
        /// Zips the source folder into &lt;destinationDirectory&gt;/&lt;archiveName&gt;.zip (replacing an older one).
        /// </summary>
        /// <returns>True when the archive was created.</returns>
        public Task<bool> CreatingArchive(string sourceDirectory, string destinationDirectory, string archiveName)
        {
            return Task.Run(() =>
            {
                // A name without extension gets ".zip", e.g. "Kit" gives "Kit.zip"; "Kit.zip"
                // stays as it is.
                var archivePath = Path.Combine(destinationDirectory, Path.HasExtension(archiveName) ? archiveName : archiveName + ArchiveExtension);
                try
                {
                    Directory.CreateDirectory(destinationDirectory);
                    // CreateFromDirectory throws when the archive exists already, so the old one
                    // goes first.
                    if (File.Exists(archivePath))
                    {
                        File.Delete(archivePath);
                    }

                    // False for includeBaseDirectory puts the folder's contents at the archive
                    // root.
                    ZipFile.CreateFromDirectory(sourceDirectory, archivePath, CompressionLevel.Optimal, false);
                    return true;
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    LogHelper.LogError($"Creating the archive {archivePath} failed: {exception.Message}");
                    return false;
                }
            });
        }
    }
}

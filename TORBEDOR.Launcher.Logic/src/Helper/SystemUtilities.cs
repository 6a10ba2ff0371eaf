using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace TORBEDOR.Launcher.Logic.Helper
{
    /// <summary> Helper for copying files </summary>
    /// <see href="https://learn.microsoft.com/en-us/dotnet/standard/io/how-to-copy-directories" />
    public static class SystemUtilities
    {
        /// <summary>
        /// Copy all files and subdirectories from source directory to destination directory
        /// </summary>
        /// <param name="sourceDirectory">Source directory</param>
        /// <param name="destinationDirectory">Destination directory</param>
        /// <param name="overwrite">Boolean to overwrite existing files</param>
        [SuppressMessage("Major Code Smell", "S2002:Disposable fields should be disposed", Justification = "Method Used to copy all from source directory to desitnation directory")]
        public static void CopyAll(string sourceDirectory, string destinationDirectory, bool overwrite)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDirectory);
            // Get the subdirectories for the specified directory.
            var dirs = dir.GetDirectories();

            // Create the destination directory
            System.IO.Directory.CreateDirectory(destinationDirectory);

            // Get the files in the source directory and copy to the destination directory
            foreach (var file in dir.GetFiles())
            {
                // The target keeps the source file name, so with overwrite false an existing file
                // makes CopyTo throw IOException.
                var targetFilePath = Path.Combine(destinationDirectory, file.Name);
                file.CopyTo(targetFilePath, overwrite);
            }

            // Copying subdirectories, copy them and their contents to new location.
            foreach (var subDir in dirs)
            {
                // Recurses depth-first; the destination tree mirrors the source tree, and each
                // level's folder is created before its files are copied.
                var newDestinationDir = Path.Combine(destinationDirectory, subDir.Name);
                CopyAll(subDir.FullName, newDestinationDir, overwrite);
            }
        }
    }
}

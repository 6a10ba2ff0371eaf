using System.Windows.Forms;

namespace TORBEDOR.Wpf.Common.UI.Helpers
{
    /// <summary>
    /// Opens the system's own dialogs.
    /// </summary>
    public static class SystemDialogHelper
    {
        /// <summary>
        /// Lets the user pick a folder.
        /// </summary>
        /// <returns>The folder, or null when cancelled.</returns>
        public static string SelectFolder()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}

namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    /// <summary>
    /// Fires when folder icon is clicked to change folderview content.
    /// </summary>
    /// <param name="changedFolder">The changed folder.</param>
    public delegate void FolderChanged(string changedFolder);

}

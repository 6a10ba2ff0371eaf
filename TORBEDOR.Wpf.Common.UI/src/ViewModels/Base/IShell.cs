namespace TORBEDOR.Wpf.Common.UI.ViewModels.Base
{
    /// <summary>
    /// Marks the view model of the main window (the shell that hosts the pages).
    /// </summary>
    public interface IShell
    {
    }
}

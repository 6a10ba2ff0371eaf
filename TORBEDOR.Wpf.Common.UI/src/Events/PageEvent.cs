using TORBEDOR.Wpf.Common.UI.ViewModels.Base;

namespace TORBEDOR.Wpf.Common.UI.Events
{
    /// <summary>
    /// Asks the shell to open or close a page.
    /// </summary>
    public class PageEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PageEvent" /> class.
        /// </summary>
        /// <param name="viewModel">The page.</param>
        /// <param name="openPage">True opens the page, false closes it.</param>
        public PageEvent(ViewModelBase viewModel, bool openPage = true)
        {
            ViewModel = viewModel;
            OpenPage = openPage;
        }

        /// <summary>Gets the page.</summary>
        public ViewModelBase ViewModel { get; }

        /// <summary>Gets whether the page opens (true) or closes (false).</summary>
        public bool OpenPage { get; }
    }
}

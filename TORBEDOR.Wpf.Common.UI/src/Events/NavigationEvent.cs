using TORBEDOR.Wpf.Common.UI.ViewModels.Base;

namespace TORBEDOR.Wpf.Common.UI.Events
{
    /// <summary>
    /// Tells the top bar which page is shown now and which one the back navigation returns to.
    /// </summary>
    public class NavigationEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationEvent" /> class.
        /// </summary>
        /// <param name="currentView">The page shown now.</param>
        /// <param name="previousView">The page shown before.</param>
        public NavigationEvent(ViewModelBase currentView, ViewModelBase previousView)
        {
            CurrentView = currentView;
            PreviousView = previousView;
        }

        /// <summary>Gets the page shown now.</summary>
        public ViewModelBase CurrentView { get; }

        /// <summary>Gets the page shown before.</summary>
        public ViewModelBase PreviousView { get; }
    }
}

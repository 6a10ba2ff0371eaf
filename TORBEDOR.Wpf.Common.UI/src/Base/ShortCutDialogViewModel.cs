using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Input.KeyBinding;

namespace TORBEDOR.Wpf.Common.UI.Base
{
    /// <summary>
    /// View model of the shortcut dialog: the preset being edited.
    /// </summary>
    public class ShortCutDialogViewModel : PropertyChangedBase
    {
        private ShortCut _currentCutPreset;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortCutDialogViewModel" /> class.
        /// </summary>
        /// <param name="currentCutPreset">The preset to edit.</param>
        public ShortCutDialogViewModel(ShortCut currentCutPreset)
        {
            CurrentCutPreset = currentCutPreset;
        }

        /// <summary>Gets or sets the preset being edited.</summary>
        public ShortCut CurrentCutPreset
        {
            get => _currentCutPreset;
            set => Set(ref _currentCutPreset, value);
        }
    }
}

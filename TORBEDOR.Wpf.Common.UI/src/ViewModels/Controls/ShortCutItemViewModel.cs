/*
 * Shows one shortcut as a readable title and key text, and lets the user edit it in a
 * ShortCutDialog. After each edit the item keeps the dialog's result and redraws its text. It then
 * hands the result to the ItemRefreshed callback for saving.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Input.KeyBinding;
using Caliburn.Micro;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    public class ShortCutItemViewModel : Conductor<Screen>.Collection.OneActive
    {
        public delegate void RefreshItemDelegate(ShortCut shortCutPreset);

        private ShortCut thisShortCutPreset;
        /// <summary>
        /// Delegate for saving settings
        /// </summary>
        public RefreshItemDelegate ItemRefreshed { get; set; }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="itemRefreshed">Delegate, is called when a dialog is closed</param>
        public ShortCutItemViewModel(ShortCut shortCutPreset, RefreshItemDelegate itemRefreshed)
        {
            this.thisShortCutPreset = shortCutPreset;
            this.ItemRefreshed = itemRefreshed;
            
            RefreshUi();
        }
        
        /// <summary>
        /// Refreshes the UI after Editing the settings
        /// </summary>
        private void RefreshUi()
        {
            // A null preset leaves both the title and the key text unset.
            if (thisShortCutPreset == null)
            {
                return;
            }
            // Inserts a space before each capital letter that follows a word character. For
            // example, "OpenSettings" becomes "Open Settings" and "ABC" becomes "A B C".
            ShortCutTitle = Regex.Replace(thisShortCutPreset.ShortCutName, @"(\B[A-Z])", " $1");
            shortCut = thisShortCutPreset.ShortCutToString();
        }

        public string ShortCutTitle
        {
            get => shortCutTitle;
            set => Set(ref shortCutTitle, value);
        }

        public string ShortCut
        {
            get => shortCut;
            set => Set(ref shortCut, value);
        }

        /// <summary>
        /// Shows the Shortcut Dialog to edit the keys
        /// </summary>
        public async void Edit()
        {
            // The dialog's result replaces the stored preset before the text is redrawn and the
            // callback runs, so both use the edited value.
            thisShortCutPreset = await new ShortCutDialog().ShowShortCutDialog(thisShortCutPreset);
            RefreshUi();
            ItemRefreshed(thisShortCutPreset);
        }
        
        #region Fields

        private string shortCutTitle;
        private string shortCut;

        #endregion
    }
}

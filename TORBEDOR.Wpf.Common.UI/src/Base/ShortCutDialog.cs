/*
 * Shows a shortcut editor in the "ShellViewDialog" host and returns the chosen shortcut. The
 * closing handler takes the view model's preset only when the Accept button has focus; otherwise
 * the method returns a copy of the preset passed in. The two fields carry state from
 * ShowShortCutDialog to the handler, so one instance serves one dialog at a time.
 */
using TORBEDOR.Wpf.Common.UI.Input.KeyBinding;
using TORBEDOR.Wpf.Common.UI.Views.Controls;
using TORBEDOR.Wpf.Common.UI.Views.Dialogs;
using MaterialDesignThemes.Wpf;
using System;
using System.Threading.Tasks;

namespace TORBEDOR.Wpf.Common.UI.Base
{
    public class ShortCutDialog
    {
        public string DialogIdentifier => "ShellViewDialog";


        private ShortCut shortCut;
        private ShortCut currentShortCut;

        public async Task<ShortCut> ShowShortCutDialog(ShortCut currentPreset)
        {
            shortCut = null;
            // This copy is built before the try, so a null preset throws to the caller instead of
            // producing a null result.
            currentShortCut = new ShortCut 
            {
                Alt = currentPreset.Alt,
                Control = currentPreset.Control,
                KeyPressed = currentPreset.KeyPressed,
                Shift = currentPreset.Shift,
                ShortCutName = currentPreset.ShortCutName,
            };

            ShortCutDialogView dialog = new ShortCutDialogView
            {
                DataContext = new ShortCutDialogViewModel(currentPreset),
            };
            try
            {
                await DialogHost.Show(dialog, DialogIdentifier, ClosingEventHandler);

                return shortCut ?? (shortCut = currentShortCut);
            }
            catch
            {
                // ignored
            }

            // Null only when showing the dialog threw.
            return null;
        }

        private void ClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            var view = (ShortCutDialogView)eventArgs.Session.Content;

            var viewModel = (ShortCutDialogViewModel)view.DataContext;

            if (view.Accept.IsFocused == true)
            {
                shortCut = viewModel.CurrentCutPreset;
            }            
        }
    }
}

/*
 * Lists the stored keyboard shortcuts as one ShortCutItemViewModel per shortcut, read from a
 * KeyBindingManager. When an item is edited, its callback saves the changed shortcut through the
 * manager and then rebuilds the whole list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Input.KeyBinding;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Caliburn.Micro;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    public class KeyBindingsViewModel : ViewModelBase
    {
        private KeyBindingManager keyBindingManager;
        /// <summary>
        /// Created up front so that Clear in RefreshData never runs on null. This constructor does
        /// not fill it, so it stays empty until RefreshData is called.
        /// </summary>
        private ObservableCollection<ShortCutItemViewModel> shortCutItemsCollection = new ObservableCollection<ShortCutItemViewModel>();
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public KeyBindingsViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, IShortCutsConfigurationManager shortCutsConfigurationManager, List<ShortCut> shortcutPresets) : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            keyBindingManager = new KeyBindingManager(shortCutsConfigurationManager, shortcutPresets);
        }

        public override void RefreshData()
        {
            // Clearing first makes each refresh replace the items rather than append to them; a
            // null collection or a null list leaves it empty.
            ShortCutItemsCollection.Clear();
            var shortCutCollection = keyBindingManager.ShortCuts;
            if (shortCutCollection?.ShortCutList != null)
            {
                foreach (var shortCut in shortCutCollection.ShortCutList)
                {
                    ShortCutItemsCollection.Add(new ShortCutItemViewModel(shortCut, ItemRefreshed));
                }
            }
        }

        public ObservableCollection<ShortCutItemViewModel> ShortCutItemsCollection
        {
            get => shortCutItemsCollection;
            set => Set(ref shortCutItemsCollection, value);
        }
        
        /// <summary>
        /// Handed to every item. It saves first and then rebuilds, which replaces every item,
        /// including the one that called it.
        /// </summary>
        private void ItemRefreshed(ShortCut shortCutPreset)
        {
            keyBindingManager.SaveShortCutPreset(shortCutPreset);
            RefreshData();
        }

        
    }
}

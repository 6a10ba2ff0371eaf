/*
 * Contract for loading and saving the full set of shortcut presets as one ShortCuts object.
 */
using TORBEDOR.Wpf.Common.UI.Input.KeyBinding;

namespace TORBEDOR.Wpf.Common.UI.Configuration
{
    public interface IShortCutsConfigurationManager
    {
        ShortCuts LoadShortCutPresets();

        void SaveShortCutPreset(ShortCuts shortCuts);
    }
}

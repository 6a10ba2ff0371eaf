using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Wpf.Common.UI.Configuration;

namespace TORBEDOR.Wpf.Common.UI.Input.KeyBinding
{
    /// <summary>
    /// Holds the shortcut presets: the stored ones, completed by the defaults, and saves edits.
    /// </summary>
    public class KeyBindingManager
    {
        private readonly IShortCutsConfigurationManager _configurationManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyBindingManager" /> class.
        /// </summary>
        /// <param name="configurationManager">Loads and saves the presets.</param>
        /// <param name="defaultPresets">The presets used where none is stored.</param>
        public KeyBindingManager(IShortCutsConfigurationManager configurationManager, List<ShortCut> defaultPresets)
        {
            _configurationManager = configurationManager;
            ShortCuts = _configurationManager?.LoadShortCutPresets() ?? new ShortCuts();
            ShortCuts.ShortCutList = ShortCuts.ShortCutList ?? new List<ShortCut>();

            foreach (var preset in defaultPresets ?? new List<ShortCut>())
            {
                if (ShortCuts.ShortCutList.All(x => x.ShortCutName != preset.ShortCutName))
                {
                    ShortCuts.ShortCutList.Add(preset);
                }
            }
        }

        /// <summary>Gets the presets.</summary>
        public ShortCuts ShortCuts { get; }

        /// <summary>
        /// Replaces the preset of the same name and stores the set.
        /// </summary>
        /// <param name="shortCut">The edited preset.</param>
        public void SaveShortCutPreset(ShortCut shortCut)
        {
            if (shortCut == null)
            {
                return;
            }

            var index = ShortCuts.ShortCutList.FindIndex(x => x.ShortCutName == shortCut.ShortCutName);
            if (index >= 0)
            {
                ShortCuts.ShortCutList[index] = shortCut;
            }
            else
            {
                ShortCuts.ShortCutList.Add(shortCut);
            }

            _configurationManager?.SaveShortCutPreset(ShortCuts);
        }
    }
}

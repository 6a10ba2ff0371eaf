using System.Collections.Generic;

namespace TORBEDOR.Wpf.Common.UI.Input.KeyBinding
{
    /// <summary>
    /// The set of shortcut presets, stored as one unit.
    /// </summary>
    public class ShortCuts
    {
        /// <summary>Gets or sets the shortcuts.</summary>
        public List<ShortCut> ShortCutList { get; set; } = new List<ShortCut>();
    }
}

using System.Collections.Generic;
using System.Windows.Input;

namespace TORBEDOR.Wpf.Common.UI.Input.KeyBinding
{
    /// <summary>
    /// A named key combination: modifier keys and one key.
    /// </summary>
    public class ShortCut
    {
        /// <summary>Gets or sets whether Alt is held.</summary>
        public bool Alt { get; set; }

        /// <summary>Gets or sets whether Control is held.</summary>
        public bool Control { get; set; }

        /// <summary>Gets or sets whether Shift is held.</summary>
        public bool Shift { get; set; }

        /// <summary>Gets or sets the key.</summary>
        public Key KeyPressed { get; set; }

        /// <summary>Gets or sets the name of the action the shortcut runs.</summary>
        public string ShortCutName { get; set; }

        /// <summary>
        /// Gives the combination as text, e.g. "Ctrl + Shift + F".
        /// </summary>
        /// <returns>The text.</returns>
        public string ShortCutToString()
        {
            var parts = new List<string>();
            if (Control)
            {
                parts.Add("Ctrl");
            }

            if (Alt)
            {
                parts.Add("Alt");
            }

            if (Shift)
            {
                parts.Add("Shift");
            }

            parts.Add(KeyPressed.ToString());
            return string.Join(" + ", parts);
        }
    }
}

using System; 
using TORBEDOR.Launcher.Logic.DllImport;
using Microsoft.Win32;

namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes international Product information for easy use
    /// </summary>
    public class Launcher
    {
        /// <summary>
        /// The upgrade code for the Launcher
        /// </summary>
        public static Guid UpgradeCode => new Guid("C2A2D937-FEBA-4DE1-AB0F-EE30321C74C8");


        /// <summary>
        /// The product names.
        /// </summary>
        /// <seealso cref="AM.Launcher.Logic.Definitions.Launcher" />
        public class Names
        {
            /// <summary>
            /// The launcher name.
            /// </summary>
            public const string LauncherName = "Launcher";
        }
    }
}

/*
 * Caliburn.Micro window manager with an added settable flag for whether the window is in the tray.
 */
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.Base
{
    public class LauncherWindowManager : WindowManager
    {
        public bool WindowIsInTray { get; set; }
    }
}

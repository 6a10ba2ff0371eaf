/*
 * Declares a store of launcher status entries that can be added, removed or cleared, exposing a
 * current entry and the full list.
 */
using System.Collections.Generic;
using TORBEDOR.Launcher.Logic.Base.Data;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface ILauncherStatusService
    {
        LauncherStatus GetCurrentStatus();
        void AddStatus(LauncherStatus launcherStatus);
        void RemoveStatus(LauncherStatus launcherStatus);
        void ClearStatus();
        List<LauncherStatus> GetLauncherStatusList();
    }
}

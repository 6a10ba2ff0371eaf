/*
 * Holds the launcher's pending status messages in one shared instance, created lazily under a
 * lock, and reports the most urgent one as the current status. Entries are identified by their
 * Message text.
 */
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class LauncherStatusService : ILauncherStatusService
    {
        private readonly List<LauncherStatus> _statusList = new List<LauncherStatus>();

        private static LauncherStatusService _instance;
        private static readonly object _padlock = new object();

        // lazy instantiation instance
        public static LauncherStatusService Instance
        {
            get
            {
                lock (_padlock)
                {
                    return _instance ?? (_instance = new LauncherStatusService());
                }
            }
        }

        public LauncherStatus GetCurrentStatus()
        {
            // The lowest Priority value wins. OrderBy is stable, so among equal priorities the
            // earliest added comes first; an empty list gives null.
            return _statusList.OrderBy(s => s.Priority).FirstOrDefault();
        }

        public void AddStatus(LauncherStatus launcherStatus)
        {
            // A status whose message is already listed is ignored, even if its priority differs.
            if (_statusList.Any(s => s.Message.Equals(launcherStatus.Message)))
            {
                return;
            }

            _statusList.Add(launcherStatus);
        }

        public void RemoveStatus(LauncherStatus launcherStatus)
        {
            // Matches by message, so a different object with the same text removes the stored
            // entry.
            var existingEntry = _statusList.FirstOrDefault(s => s.Message.Equals(launcherStatus.Message));
            if (existingEntry == null)
            {
                return;
            }

            _statusList.Remove(existingEntry);
        }

        public void ClearStatus()
        {
            _statusList.Clear();
        }

        public List<LauncherStatus> GetLauncherStatusList()
        {
            // Returns the live list, so callers see later changes and can modify it.
            return _statusList;
        }
    }
}

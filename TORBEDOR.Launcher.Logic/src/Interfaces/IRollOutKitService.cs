/*
 * Declares building a roll-out kit. Initialize takes a download folder, product items and an
 * optional environment, Create runs asynchronously with optional progress, and Cancel and Cleanup
 * follow.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface IRollOutKitService
    {
        void Initialize(string downloadFolder, List<RollOutKitItem> rollOutKitItems, EnvironmentData environment = null);

        Task<bool> Create(ProgressStatus progressStatus = null);

        void Cancel();

        void Cleanup(string targetPath);
    }
}

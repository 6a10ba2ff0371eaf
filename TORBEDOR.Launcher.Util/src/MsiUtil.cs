/*
 * Drives Windows Installer through msi.dll for one package. GetProperty opens the package to read
 * a property, while InstallMsi and UninstallMsi pass a silent installer call to Run. Run installs
 * HandleMessage as the external UI handler, so the installer's progress, error and warning
 * messages come back into this instance while the call blocks, and restores the previous UI
 * afterwards. HandleProgress turns progress records into percentages, and Report sends errors and
 * warnings to the log and ErrorMessageDelegate. A static lock serialises all of it across
 * instances.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util
{
    /// <summary>
    /// Installs and uninstalls one Windows Installer package (msi.dll) and reads its properties.
    /// Progress is reported in percent through the progress action; errors and warnings from the
    /// installer go to <see cref="ErrorMessageDelegate"/>.
    /// </summary>
    public class MsiUtil
    {
        private const uint ErrorSuccess = 0;
        private const uint ErrorMoreData = 234;
        private const int InstallUiLevelNone = 2;
        private const int InstallStateAbsent = 2;
        private const int InstallLevelDefault = 0;
        private const uint OpenPackageIgnoreMachineState = 1;
        private const uint InstallMessageFatalExit = 0x00000000;
        private const uint InstallMessageError = 0x01000000;
        private const uint InstallMessageWarning = 0x02000000;
        private const uint InstallMessageProgress = 0x0A000000;
        /// <summary>
        /// Each message type's top byte is a bit index, so FatalExit sets bit 0, Error bit 1,
        /// Warning bit 2 and Progress bit 10, giving 0x407; only these types reach HandleMessage.
        /// </summary>
        private const uint InstallLogModeMask = (1u << (int)(InstallMessageFatalExit >> 24))
                                                | (1u << (int)(InstallMessageError >> 24))
                                                | (1u << (int)(InstallMessageWarning >> 24))
                                                | (1u << (int)(InstallMessageProgress >> 24));

        /// <summary>
        /// Static because the UI level and external handler set in Run apply to the whole process;
        /// one lock keeps two instances from replacing each other's handler mid-install.
        /// </summary>
        private static readonly object InstallerLock = new object();

        private readonly string _msiPath;
        private readonly bool _isInstall;
        private readonly Action<byte> _progress;
        private int _progressTotal;
        private int _progressDone;
        private byte _lastPercent;

        /// <summary>
        /// Creates the utility for one package.
        /// </summary>
        /// <param name="msiPath">Path of the package (for an uninstall: the cached local package).</param>
        /// <param name="isInstall">True when the package is to be installed, false for an uninstall.</param>
        /// <param name="progress">Receives the progress in percent (0..100).</param>
        public MsiUtil(string msiPath, bool isInstall, Action<byte> progress)
        {
            _msiPath = msiPath;
            _isInstall = isInstall;
            _progress = progress;
        }

        /// <summary>
        /// Receives the installer's error (highlighted) and warning messages.
        /// </summary>
        public Action<string, bool> ErrorMessageDelegate { get; set; }

        /// <summary>
        /// The installer calls back with ANSI strings, matching the MsiSetExternalUIA entry point.
        /// </summary>
        private delegate int InstallUiHandler(IntPtr context, uint messageType, [MarshalAs(UnmanagedType.LPStr)] string message);

        /// <summary>
        /// Reads a property of the package, e.g. ProductName or ProductCode; empty when the package
        /// cannot be opened or lacks the property.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            lock (InstallerLock)
            {
                var result = MsiOpenPackageEx(_msiPath, OpenPackageIgnoreMachineState, out var handle);
                if (result != ErrorSuccess)
                {
                    Report($"The package {_msiPath} could not be opened (error {result}).", true);
                    return string.Empty;
                }

                try
                {
                    // When 256 characters are too few, MsiGetProperty returns ErrorMoreData and
                    // sets length to the needed count without the terminating null, hence the
                    // increment before the second try.
                    var length = 256u;
                    var buffer = new StringBuilder((int)length);
                    result = MsiGetProperty(handle, propertyName, buffer, ref length);
                    if (result == ErrorMoreData)
                    {
                        length++;
                        buffer = new StringBuilder((int)length);
                        result = MsiGetProperty(handle, propertyName, buffer, ref length);
                    }

                    return result == ErrorSuccess ? buffer.ToString() : string.Empty;
                }
                finally
                {
                    // The handle is closed on every path after a successful open, also when
                    // reading fails.
                    MsiCloseHandle(handle);
                }
            }
        }

        /// <summary>
        /// Installs the package silently into the given folder.
        /// </summary>
        /// <exception cref="Win32Exception">The installer failed; the code is Windows Installer's.</exception>
        public void InstallMsi(string installDir)
        {
            LogHelper.LogInformation($"Installing {_msiPath} into {installDir}");
            // REBOOT=ReallySuppress keeps the installer from restarting the machine; the folder is
            // quoted so a path with spaces stays one value.
            Run(() => MsiInstallProduct(_msiPath, $"INSTALLDIR=\"{installDir}\" REBOOT=ReallySuppress"));
        }

        /// <summary>
        /// Uninstalls the product of the package silently.
        /// </summary>
        /// <exception cref="Win32Exception">The installer failed; the code is Windows Installer's.</exception>
        public void UninstallMsi()
        {
            var productCode = GetProperty("ProductCode");
            LogHelper.LogInformation($"Uninstalling {productCode} ({_msiPath})");
            // Setting the product's state to absent at the default level removes it.
            Run(() => MsiConfigureProduct(productCode, InstallLevelDefault, InstallStateAbsent));
        }

        private void Run(Func<uint> installerCall)
        {
            lock (InstallerLock)
            {
                InstallUiHandler handler = HandleMessage;
                // Level none stops the installer from showing dialogs of its own; the previous
                // level and handler are kept to be restored.
                var previousLevel = MsiSetInternalUI(InstallUiLevelNone, IntPtr.Zero);
                var previousHandler = MsiSetExternalUI(handler, InstallLogModeMask, IntPtr.Zero);
                uint result;
                try
                {
                    // Counters are reset here because one instance may run several installer
                    // calls.
                    _progressTotal = 0;
                    _progressDone = 0;
                    _lastPercent = 0;
                    result = installerCall();
                }
                finally
                {
                    MsiSetExternalUI(previousHandler, 0, IntPtr.Zero);
                    MsiSetInternalUI(previousLevel, IntPtr.Zero);
                    // The native side holds only a function pointer, so the delegate must stay
                    // reachable until the handler has been removed.
                    GC.KeepAlive(handler);
                }

                // Checked after the UI is restored; the installer's code becomes the exception's
                // NativeErrorCode.
                if (result != ErrorSuccess)
                {
                    var message = $"{(_isInstall ? "Installation" : "Uninstallation")} of {_msiPath} failed with error {result}.";
                    LogHelper.LogError(message);
                    throw new Win32Exception((int)result, message);
                }

                // A successful call always ends with 100, even when the installer sent too few
                // progress steps.
                ReportProgress(100);
            }
        }

        private int HandleMessage(IntPtr context, uint messageType, string message)
        {
            // The message type sits in the top byte; the lower bits carry other flags and are
            // masked away.
            switch (messageType & 0xFF000000)
            {
                case InstallMessageProgress:
                    HandleProgress(message);
                    break;
                case InstallMessageFatalExit:
                case InstallMessageError:
                    Report(message, true);
                    break;
                case InstallMessageWarning:
                    Report(message, false);
                    break;
            }

            // Returning 0 leaves each message to the installer's default handling, so nothing is
            // answered or cancelled here.
            return 0;
        }

        /// <summary>
        /// Progress records: "1: 0 2: total" resets the total, "1: 2 2: step" adds a step.
        /// </summary>
        private void HandleProgress(string message)
        {
            // E.g. "1: 0 2: 1000 3: 0 4: 0" splits into "1:", "0", "2:", "1000", ..., so fields[1]
            // is the record kind and fields[3] its value; shorter or non-numeric records are
            // ignored.
            var fields = message?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields == null || fields.Length < 4 || !int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var kind)
                || !int.TryParse(fields[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                return;
            }

            if (kind == 0)
            {
                _progressTotal = value;
                _progressDone = 0;
            }
            else if (kind == 2 && _progressTotal > 0)
            {
                // With a total of 1000 and steps of 250, done goes 250, 500, ... and reports 25,
                // 50, ...; Math.Min keeps overshooting steps from passing 100.
                _progressDone = Math.Min(_progressTotal, _progressDone + value);
                ReportProgress((byte)(_progressDone * 100 / _progressTotal));
            }
        }

        private void ReportProgress(byte percent)
        {
            // Repeated percentages are dropped, but 100 always passes so the final report from Run
            // is never lost; a 0 right after the reset is dropped as well.
            if (percent == _lastPercent && percent != 100)
            {
                return;
            }

            _lastPercent = percent;
            _progress?.Invoke(percent);
        }

        private void Report(string message, bool highlighted)
        {
            if (highlighted)
            {
                // Highlighted messages are errors and fatal exits; the others are warnings.
                LogHelper.LogError(message);
            }
            else
            {
                LogHelper.LogWarning(message);
            }

            ErrorMessageDelegate?.Invoke(message, highlighted);
        }

        /// <summary>
        /// ANSI entry points match CharSet.Ansi; MsiSetExternalUIA returns the handler it replaced,
        /// which Run puts back.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiSetInternalUI")]
        private static extern int MsiSetInternalUI(int uiLevel, IntPtr window);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiSetExternalUIA")]
        private static extern InstallUiHandler MsiSetExternalUI(InstallUiHandler handler, uint messageFilter, IntPtr context);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiInstallProductA")]
        private static extern uint MsiInstallProduct(string packagePath, string commandLine);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiConfigureProductA")]
        private static extern uint MsiConfigureProduct(string productCode, int installLevel, int installState);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiOpenPackageExA")]
        private static extern uint MsiOpenPackageEx(string packagePath, uint options, out uint handle);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiGetPropertyA")]
        private static extern uint MsiGetProperty(uint handle, string name, StringBuilder value, ref uint length);

        [DllImport("msi.dll", EntryPoint = "MsiCloseHandle")]
        private static extern uint MsiCloseHandle(uint handle);
    }
}

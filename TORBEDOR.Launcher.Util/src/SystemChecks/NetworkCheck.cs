using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Threading;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util.SystemChecks
{
    /// <summary>
    /// Watches the network connection: probes the address of the app setting
    /// <c>NetworkCheckAddress</c> (an http URL) every <c>NetworkCheckInterval</c> milliseconds
    /// (default 10000) and reports the state when it is first known and whenever it changes.
    /// Any HTTP answer counts as a valid connection.
    /// </summary>
    public sealed class NetworkCheck
    {
        private const string AddressSetting = "NetworkCheckAddress";
        private const string IntervalSetting = "NetworkCheckInterval";
        private const int DefaultInterval = 10000;
        private const int ProbeTimeout = 5000;

        private static readonly Lazy<NetworkCheck> LazyInstance = new Lazy<NetworkCheck>(() => new NetworkCheck());

        private readonly object _timerLock = new object();
        private Timer _timer;
        private bool _stateReported;

        private NetworkCheck()
        {
        }

        /// <summary>
        /// The one network check of the process.
        /// </summary>
        public static NetworkCheck Instance => LazyInstance.Value;

        /// <summary>
        /// Raised with the new state when it is first known and whenever it changes.
        /// </summary>
        public event Action<bool> ConnectionStatusChanged;

        /// <summary>
        /// The state of the last probe.
        /// </summary>
        public bool ConnectionIsValid { get; private set; }

        /// <summary>
        /// Whether the periodic probing runs; set by <see cref="Start"/>.
        /// </summary>
        public bool CheckIsRunning { get; set; }

        /// <summary>
        /// Keeps the probing going while an operation runs, even when <see cref="CheckIsRunning"/> is false.
        /// </summary>
        public bool CheckIsLocked { get; set; }

        /// <summary>
        /// Starts the probing; the first probe runs at once in the background.
        /// </summary>
        public void Start()
        {
            lock (_timerLock)
            {
                CheckIsRunning = true;
                if (_timer == null)
                {
                    _timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
                    _timer.Change(0, Timeout.Infinite);
                }
            }
        }

        private void OnTimer(object state)
        {
            try
            {
                if (CheckIsRunning || CheckIsLocked)
                {
                    Check();
                }
            }
            catch (Exception exception)
            {
                LogHelper.LogError($"Network check failed: {exception.Message}");
            }
            finally
            {
                _timer.Change(GetInterval(), Timeout.Infinite);
            }
        }

        private void Check()
        {
            var isValid = Probe();
            var changed = !_stateReported || isValid != ConnectionIsValid;
            ConnectionIsValid = isValid;
            if (changed)
            {
                _stateReported = true;
                ConnectionStatusChanged?.Invoke(isValid);
            }
        }

        private static bool Probe()
        {
            var address = ConfigurationManager.AppSettings[AddressSetting];
            if (string.IsNullOrWhiteSpace(address))
            {
                LogHelper.LogWarning($"App setting {AddressSetting} is missing; the network counts as unavailable.");
                return false;
            }

            try
            {
                var request = WebRequest.Create(address);
                request.Method = "HEAD";
                request.Timeout = ProbeTimeout;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException exception)
            {
                exception.Response?.Dispose();
                return exception.Status == WebExceptionStatus.ProtocolError;
            }
        }

        private static int GetInterval()
        {
            return int.TryParse(ConfigurationManager.AppSettings[IntervalSetting], NumberStyles.Integer, CultureInfo.InvariantCulture, out var interval) && interval > 0
                ? interval
                : DefaultInterval;
        }
    }
}

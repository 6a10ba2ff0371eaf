/*
 * Wraps a native licensing API (the static LexActivator calls) in a bindable view model that
 * tracks who holds the license, when it expires, and whether it is valid, activated, pending or
 * rejected. Each LexActivator call returns a status code, which LogStatusCode wraps in a
 * StatusCodeWrapper. The wrapper logs the code once and then routes control through chained
 * OnSuccess/OnFailure callbacks, deciding success through a SuccessCode subclass.
 * LicenseManagerBase keeps KeyStatus, LicenseStatus and LicenseType in shared fields, and every
 * change goes through SetField so bound views get PropertyChanged. Changing KeyStatus also
 * re-derives LicenseStatus, so the order of those two assignments matters. Subclasses only supply
 * where the license key is persisted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TORBEDOR.Licensing
{
    /// <summary>
    /// Logging sink used by the manager and by every StatusCodeWrapper; successes go to Info and
    /// failures to Warn.
    /// </summary>
    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a call from inside a setter
        /// raises the event for that property without a literal string.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the value actually changed and the event was raised. KeyStatus
        /// relies on this to skip re-deriving LicenseStatus when the same status is assigned again.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// Derived classes decide where the license key is stored by implementing RetrieveLicenseKey
    /// and StoreLicenseKey; everything else talks to LexActivator directly.
    /// </summary>
    public abstract class LicenseManagerBase : ViewModelBase
    {
        private LicenseType _licenseType;
        private LicenseStatus _licenseStatus = LicenseStatus.Invalid;
        private KeyStatus _keyStatus = KeyStatus.InvalidKey;

        private const string UsernameKey = "USERNAME";
        private const string UseremailKey = "USEREMAIL";
        /// <summary>
        /// Buffer size for key, metadata, user name and email reads, except the genuine-license
        /// path in CheckLicense, which uses 2048.
        /// </summary>
        private const int ValueLength = 256;
        private DateTime _expiryDate;
        private string _userName;
        private string _userEmail;
        private string _productId;
        private string _productData;
        /// <summary>
        /// Accepts six groups of six hex digits joined by hyphens, 41 characters in all. A string
        /// with five groups, or with a G in any group, fails the match.
        /// </summary>
        private static readonly Regex KeyCheckRegex = new Regex(@"^(?:(?:[0-9A-Fa-f]{6})-){5}(?:[0-9A-Fa-f]{6})$",
            RegexOptions.Multiline | RegexOptions.ExplicitCapture);

        protected abstract string RetrieveLicenseKey();
        protected abstract void StoreLicenseKey(string licenseKey);

        /// <summary>
        /// Set once in the constructor; every status-code wrapper created by this instance logs
        /// through it.
        /// </summary>
        private ILog Log { get; }

        public string UserName
        {
            get { return _userName; }
            private set { SetField(ref _userName, value); }
        }

        public string UserEmail
        {
            get { return _userEmail; }
            private set { SetField(ref _userEmail, value); }
        }

        public LicenseType LicenseType
        {
            get { return _licenseType; }
            private set { SetField(ref _licenseType, value); }
        }

        public LicenseStatus LicenseStatus
        {
            get { return _licenseStatus; }
            private set { SetField(ref _licenseStatus, value); }
        }

        /// <summary>
        /// The getter reads the subclass store on every access and does not cache. The setter
        /// persists the key and then raises PropertyChanged for Key, because no backing field goes
        /// through SetField here.
        /// </summary>
        public string Key
        {
            get { return RetrieveLicenseKey(); }
            set { StoreLicenseKeyInternal(value); }
        }

        public KeyStatus KeyStatus
        {
            get { return _keyStatus; }
            // The mapping below runs only when the key status really changes. For example,
            // Activating sets LicenseStatus to Pending, and DeactivationLimitReached still counts
            // as Valid because the key stays activated. Statuses not listed, such as Expired or
            // Unknown, make the license Invalid.
            private set
            {
                if (!SetField(ref _keyStatus, value))
                    return;

                switch (_keyStatus)
                {
                    case KeyStatus.Activated:
                    case KeyStatus.DeactivationLimitReached:
                        LicenseStatus = LicenseStatus.Valid;
                        break;
                    case KeyStatus.Activating:
                    case KeyStatus.Deactivating:
                        LicenseStatus = LicenseStatus.Pending;
                        break;
                    default:
                        LicenseStatus = LicenseStatus.Invalid;
                        break;
                }
            }
        }

        public DateTime ExpiryDate
        {
            get { return _expiryDate; }
            private set { SetField(ref _expiryDate, value); }
        }

        public string ProductId
        {
            get { return _productId; }
            private set { SetField(ref _productId, value); }
        }

        public string ProductData
        {
            get { return _productData; }
            private set { SetField(ref _productData, value); }
        }

        public bool IsLicenseValid => _licenseStatus == LicenseStatus.Valid;
        public bool IsActivated => _keyStatus == KeyStatus.Activated;
        public bool IsDeactivated => _keyStatus == KeyStatus.Deactivated;
        /// <summary>
        /// True while an activation or deactivation is running, or whenever LicenseStatus is
        /// Pending, for example during CheckLicense before the genuine checks return.
        /// </summary>
        public bool IsInTransition => _keyStatus == KeyStatus.Activating || _keyStatus == KeyStatus.Deactivating || _licenseStatus == LicenseStatus.Pending;

        /// <summary>
        /// Pulls the product id and data out of the provider and hands them to the private
        /// constructor, which validates and registers them.
        /// </summary>
        protected LicenseManagerBase(IProductData productData, ILog logger) : this(logger, productData.ProductId, productData.ProductData)
        {
        }

        private LicenseManagerBase(ILog log, string productId, string productData)
        {
            Log = log;
            // The Throw helpers always throw, so a null log, an empty product id or empty product
            // data aborts construction before any native call is made.
            if (log == null)
                Throw.ArgumentNull(nameof(log));
            if (string.IsNullOrEmpty(productId))
                Throw.InvalidArgument(nameof(productId));
            if (string.IsNullOrEmpty(productData))
                Throw.InvalidArgument(nameof(productData));

            // Product data is registered before the product id. A failure code is turned into a
            // LicenseManagerException through the method group, which aborts construction, and
            // ProductData is only set on success.
            LexActivator.SetProductData(productData)
                .LogStatusCode(log, nameof(LexActivator.SetProductData))
                .OnSuccess(() => ProductData = productData)
                .OnFailure(Throw.LicenseManagerException);

            LexActivator.SetProductId(productId, LexActivator.PermissionFlags.User)
                .LogStatusCode(log, "SetProductID")
                .OnSuccess(() => ProductId = productId)
                .OnFailure(Throw.LicenseManagerException);

            // Resets the observable state to a neutral starting point. Setting KeyStatus to
            // Unknown also drives LicenseStatus to Invalid through the KeyStatus setter.
            LicenseType = LicenseType.Unknown;
            LicenseStatus = LicenseStatus.Invalid;
            KeyStatus = KeyStatus.Unknown;
        }

        /// <summary>
        /// Checks format only: null or empty returns false without running the regex. Whether the
        /// key is genuine is not checked here.
        /// </summary>
        public static bool IsKeyFormValidEx(string key)
        {
            return !string.IsNullOrEmpty(key) && KeyCheckRegex.IsMatch(key);
        }

        /// <summary>
        /// Tries the full license first and the trial second. It fills in user, email and expiry
        /// from whichever is genuine, and otherwise resets everything to Invalid/Unknown. The
        /// result is Valid or Invalid, never Pending.
        /// </summary>
        public LicenseStatus CheckLicense()
        {
            LicenseStatus = LicenseStatus.Pending;

            // Uses the IsLicenseGenuine success set, so GracePeriodOver counts as genuine here and
            // the license is reported as a valid Full license.
            if (LexActivator.IsLicenseGenuine()
                .LogStatusCode<SuccessCode.IsLicenseGenuine>(Log, nameof(LexActivator.IsLicenseGenuine))
                .IsSuccess())
            {
                // Capacity and maximum capacity are both 2048, matching the length passed to the
                // native call. A failed read falls back to the placeholder name.
                var userName = new StringBuilder(2048, 2048);
                LexActivator.GetLicenseUserName(userName, 2048)
                    .LogStatusCode(Log, nameof(LexActivator.GetLicenseUserName))
                    .OnSuccess(() => SetUserName(userName))
                    .OnFailure(() => SetUserName());

                var userEmail = new StringBuilder(2048, 2048);
                LexActivator.GetLicenseUserEmail(userEmail, 2048)
                    .LogStatusCode(Log, nameof(LexActivator.GetLicenseUserEmail))
                    .OnSuccess(() => SetUserEmail(userEmail))
                    .OnFailure(() => SetUserEmail());

                uint expiryDate = 0;
                LexActivator.GetLicenseExpiryDate(ref expiryDate)
                    .LogStatusCode(Log, nameof(LexActivator.GetLicenseExpiryDate))
                    .OnSuccess(() => SetExpiryDate(expiryDate))
                    .OnFailure(() => SetExpiryDate());

                // LicenseStatus is assigned explicitly because, if KeyStatus is already Activated,
                // the KeyStatus setter does nothing and would not restore Valid from the Pending
                // set at the start.
                LicenseStatus = LicenseStatus.Valid;
                KeyStatus = KeyStatus.Activated;
                LicenseType = LicenseType.Full;
                return LicenseStatus.Valid;
            }

            if (LexActivator.IsTrialGenuine()
                .LogStatusCode(Log, nameof(LexActivator.IsTrialGenuine))
                .IsSuccess())
            {
                // Trial user details come from activation metadata stored under the same keys that
                // ActivateTrialLicense writes, limited to ValueLength characters.
                var userName = new StringBuilder(ValueLength, ValueLength);
                LexActivator.GetTrialActivationMetadata(UsernameKey, userName, ValueLength)
                    .LogStatusCode(Log, $"{nameof(LexActivator.GetTrialActivationMetadata)}(USERNAME_KEY)")
                    .OnSuccess(() => SetUserName(userName))
                    .OnFailure(() => SetUserName());

                var userEmail = new StringBuilder(ValueLength, ValueLength);
                LexActivator.GetTrialActivationMetadata(UseremailKey, userEmail, ValueLength)
                    .LogStatusCode(Log, $"{nameof(LexActivator.GetTrialActivationMetadata)}(USEREMAIL_KEY)")
                    .OnSuccess(() => SetUserEmail(userEmail))
                    .OnFailure(() => SetUserEmail());

                uint expiryDate = 0;
                LexActivator.GetTrialExpiryDate(ref expiryDate)
                    .LogStatusCode(Log, nameof(LexActivator.GetTrialExpiryDate))
                    .OnSuccess(() => SetExpiryDate(expiryDate))
                    .OnFailure(() => SetExpiryDate());

                LicenseStatus = LicenseStatus.Valid;
                KeyStatus = KeyStatus.Activated;
                LicenseType = LicenseType.Trial;
                return LicenseStatus.Valid;
            }

            // Neither license nor trial is genuine. Setting KeyStatus to Unknown re-derives
            // Invalid as well, but only if the key status actually changed.
            LicenseStatus = LicenseStatus.Invalid;
            KeyStatus = KeyStatus.Unknown;
            LicenseType = LicenseType.Unknown;
            return LicenseStatus.Invalid;
        }

        /// <summary>
        /// Reads the key from the native library rather than from the subclass store. The status
        /// code is not checked, and any exception is logged and turned into a null return.
        /// </summary>
        public string GetLicenseKey()
        {
            try
            {
                var key = new StringBuilder(ValueLength);
                LexActivator.GetLicenseKey(key, ValueLength);
                return key.ToString();
            }
            catch (Exception exception)
            {
                exception.WriteToLog(Log);
            }
            return null;
        }

        /// <summary>
        /// Exceptions from the native call are logged and swallowed, so callers get no signal that
        /// the proxy was rejected.
        /// </summary>
        public void SetNetworkProxy(string proxy)
        {
            try
            {
                LexActivator.SetNetworkProxy(proxy);
            }
            catch (Exception exception)
            {
                exception.WriteToLog(Log);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so PropertyChanged events raised during the check fire on
        /// that thread, not the caller's.
        /// </summary>
        public Task<LicenseStatus> CheckLicenseAsync()
        {
            return Task.Run<LicenseStatus>(CheckLicense);
        }

        /// <summary>
        /// Online activation. It first clears name, email and expiry to placeholders, then sets the
        /// key, activates, and on success persists the key through Key before reading back expiry,
        /// user name and email.
        /// </summary>
        public LicenseStatus ActivateFullLicense(string licenseKey)
        {
            LicenseStatus = LicenseStatus.Pending;
            LicenseType = LicenseType.Unknown;

            ExpiryDate = DateTime.Now;
            SetUserName();
            SetUserEmail();

            // Moving to Activating also makes LicenseStatus Pending through the KeyStatus setter.
            KeyStatus = KeyStatus.Activating;

            if (LexActivator.SetLicenseKey(licenseKey)
                .LogStatusCode(Log, nameof(LexActivator.SetLicenseKey))
                .IsFailure())
            {
                LicenseStatus = LicenseStatus.Invalid;
                return LicenseStatus.Invalid;
            }
            // On failure the native code is mapped to a KeyStatus first, and then LicenseStatus is
            // forced to Invalid. This matters for DeactivationLimitReached, which the KeyStatus
            // setter would otherwise leave as Valid.
            if (LexActivator.ActivateLicense()
                .LogStatusCode(Log, nameof(LexActivator.ActivateLicense))
                .OnSuccess(() =>
                {
                    LicenseStatus = LicenseStatus.Valid;
                    KeyStatus = KeyStatus.Activated;
                    Key = licenseKey;
                    LicenseType = LicenseType.Full;
                }).OnFailure(StatusCodeToKeyStatus)
                .IsFailure())
            {
                LicenseStatus = LicenseStatus.Invalid;
                return LicenseStatus.Invalid;
            }

            // Expiry is read only after a successful activation. A failure or a zero value falls
            // back to DateTime.Now through SetExpiryDate.
            uint expiryDate=0;
            LexActivator.GetLicenseExpiryDate(ref expiryDate)
                .LogStatusCode(Log, nameof(LexActivator.GetLicenseExpiryDate))
                .OnSuccess(() => SetExpiryDate(expiryDate))
                .OnFailure(() => SetExpiryDate());

            var userName = new StringBuilder(ValueLength, ValueLength);
            LexActivator.GetLicenseUserName(userName, ValueLength)
                .LogStatusCode(Log, nameof(LexActivator.GetLicenseUserName))
                .OnSuccess(() => SetUserName(userName))
                .OnFailure(() => SetUserName());

            var userEmail = new StringBuilder(ValueLength, ValueLength);
            LexActivator.GetLicenseUserEmail(userEmail, ValueLength)
                .LogStatusCode(Log, nameof(LexActivator.GetLicenseUserEmail))
                .OnSuccess(() => SetUserEmail(userEmail))
                .OnFailure(() => SetUserEmail());

            return LicenseStatus.Valid;
        }

        public Task<LicenseStatus> ActivatateFullLicenseAsync(string licenseKey)
        {
            return Task.Run(() => ActivateFullLicense(licenseKey));
        }

        /// <summary>
        /// Same flow as ActivateFullLicense, but activation uses the challenge response text
        /// instead of a network call.
        /// </summary>
        public LicenseStatus ActivateFullLicenseOffline(string licenseKey, string challengeResponse)
        {
            LicenseStatus = LicenseStatus.Pending;
            KeyStatus = KeyStatus.Activating;

            ExpiryDate = DateTime.Now;
            SetUserName();
            SetUserEmail();

            if (LexActivator.SetLicenseKey(licenseKey)
                .LogStatusCode(Log, nameof(LexActivator.SetLicenseKey)).IsFailure())
            {
                LicenseStatus = LicenseStatus.Invalid;
                return LicenseStatus.Invalid;
            }

            // The native offline activation takes a file path, so the response text is written to
            // a new temp file and that path is passed on.
            var temporaryFile = Path.GetTempFileName();
            File.WriteAllText(temporaryFile, challengeResponse);

            // Success and failure are handled as in online activation: the key is persisted only
            // on success, and a mapped failure status is followed by forcing LicenseStatus to
            // Invalid.
            if (LexActivator.ActivateLicenseOffline(temporaryFile)
                .LogStatusCode(Log, nameof(LexActivator.ActivateLicenseOffline))
                .OnSuccess(() =>
                {
                    LicenseStatus = LicenseStatus.Valid;
                    KeyStatus = KeyStatus.Activated;
                    Key = licenseKey;
                    LicenseType = LicenseType.Full;
                })
                .OnFailure(StatusCodeToKeyStatus)
                .IsFailure())
            {
                LicenseStatus = LicenseStatus.Invalid;
                return LicenseStatus.Invalid;
            }

            uint expiryDate = 0;
            LexActivator.GetLicenseExpiryDate(ref expiryDate)
                .LogStatusCode(Log, nameof(LexActivator.GetLicenseExpiryDate))
                .OnSuccess(() => SetExpiryDate(expiryDate))
                .OnFailure(() => SetExpiryDate());

            var userName = new StringBuilder(ValueLength, ValueLength);
            LexActivator.GetLicenseUserName(userName, ValueLength)
                .LogStatusCode(Log, nameof(LexActivator.GetLicenseUserName))
                .OnSuccess(() => SetUserName(userName))
                .OnFailure(() => SetUserName());

            var userEmail = new StringBuilder(ValueLength, ValueLength);
            LexActivator.GetLicenseUserEmail(userEmail, ValueLength)
                .LogStatusCode(Log, nameof(LexActivator.GetLicenseUserEmail))
                .OnSuccess(() => SetUserEmail(userEmail))
                .OnFailure(() => SetUserEmail());
            return LicenseStatus.Valid;
        }

        public Task<LicenseStatus> ActivateFullLicenseOfflineAsync(string licenseKey, string challengeResponse)
        {
            return Task.Run(() => ActivateFullLicenseOffline(licenseKey, challengeResponse));
        }

        /// <summary>
        /// Starts a trial for the given user. The name and email are shown right away and also
        /// stored as trial activation metadata, so CheckLicense can read them back later.
        /// </summary>
        public LicenseStatus ActivateTrialLicense(string userName, string userEmail)
        {
            LicenseStatus = LicenseStatus.Pending;
            ExpiryDate = DateTime.Now;
            // Null arguments are shown as the placeholder texts, while the original null values
            // are the ones passed to the metadata calls below.
            SetUserName(userName);
            SetUserEmail(userEmail);
            KeyStatus = KeyStatus.Activating;

            // The metadata results are only logged; a failure here does not stop the trial
            // activation.
            LexActivator.SetTrialActivationMetadata(UsernameKey, userName)
                .LogStatusCode(Log, "SetTrialActivationMetadata('USERNAME')");

            LexActivator.SetTrialActivationMetadata(UseremailKey, userEmail)
                .LogStatusCode(Log, "SetTrialActivationMetadata('USEREMAIL'");

            if (LexActivator.ActivateTrial()
                .LogStatusCode(Log, nameof(LexActivator.ActivateTrial))
                .OnSuccess(() =>
                {
                    LicenseStatus = LicenseStatus.Valid;
                    KeyStatus = KeyStatus.Activated;
                    LicenseType = LicenseType.Trial;
                }).OnFailure(StatusCodeToKeyStatus)
                .IsFailure())
            {
                LicenseStatus = LicenseStatus.Invalid;
                return LicenseStatus.Invalid;
            }

            uint expiryDate = 0;
            // The expiry is converted directly here rather than through SetExpiryDate. On failure
            // it falls back to DateTime.Now.
            LexActivator.GetTrialExpiryDate(ref expiryDate)
                .LogStatusCode(Log, nameof(LexActivator.GetTrialExpiryDate))
                .OnSuccess(() => ExpiryDate = expiryDate.UnixEpochToDateTime())
                .OnFailure(_ => ExpiryDate = DateTime.Now);

            return LicenseStatus.Valid;
        }

        public Task<LicenseStatus> ActivateTrialLicenseAsync(string userName, string userEmail)
        {
            return Task.Run(() => ActivateTrialLicense(userName, userEmail));
        }

        /// <summary>
        /// Returns the LicenseStatus left after the call: Invalid once deactivated, or whatever the
        /// mapped failure KeyStatus derives, for example Valid for DeactivationLimitReached.
        /// </summary>
        public LicenseStatus DeactivateLicense()
        {
            // Setting Deactivating already makes LicenseStatus Pending through the setter; the
            // explicit assignment covers the case where KeyStatus was already Deactivating.
            KeyStatus = KeyStatus.Deactivating;
            LicenseStatus = LicenseStatus.Pending;

            LexActivator.DeactivateLicense()
                .LogStatusCode(Log, nameof(LexActivator.DeactivateLicense))
                .OnSuccess(() =>
                {
                    LicenseStatus = LicenseStatus.Invalid;
                    KeyStatus = KeyStatus.Deactivated;
                    LicenseType = LicenseType.Unknown;
                }).OnFailure(StatusCodeToKeyStatus);
            return LicenseStatus;
        }

        public Task<LicenseStatus> DeactivateLicenseAsync()
        {
            return Task.Run(() => DeactivateLicense());
        }

        /// <summary>
        /// Sets the key and asks the native library to write an offline activation request into a
        /// temp file, whose text is returned. Either failure returns null; the empty string is
        /// replaced only on success.
        /// </summary>
        public string GetOfflineActivationChallenge(string licenseKey)
        {
            if (LexActivator.SetLicenseKey(licenseKey)
                .LogStatusCode(Log, nameof(LexActivator.SetLicenseKey)).IsFailure())
            {
                return null;
            }

            var temporaryFile = Path.GetTempFileName();

            var challenge = string.Empty;

            if (LexActivator.GenerateOfflineActivationRequest(temporaryFile)
                .LogStatusCode(Log, nameof(LexActivator.GenerateOfflineActivationRequest))
                .OnSuccess(() => { challenge = File.ReadAllText(temporaryFile); })
                .IsFailure())
            {
                return null;
            }

            return challenge;
        }

        public Task<string> GetOfflineActivationChallengeAsync(string licenseKey)
        {
            return Task.Run(() => GetOfflineActivationChallenge(licenseKey));
        }

        /// <summary>
        /// Writes an offline deactivation request to a temp file and returns its text. Producing
        /// the request already marks the license locally as Invalid and Deactivated.
        /// </summary>
        public string GetOfflineDeactivationChallenge()
        {
            var temporaryFile = Path.GetTempFileName();
            var challenge = string.Empty;
            // Both failure callbacks run in chain order: the first maps the code to a KeyStatus,
            // and the second discards the challenge so the caller gets null.
            LexActivator.GenerateOfflineDeactivationRequest(temporaryFile)
                .LogStatusCode(Log, nameof(LexActivator.GenerateOfflineDeactivationRequest))
                .OnSuccess(() =>
                {
                    challenge = File.ReadAllText(temporaryFile);
                    LicenseStatus = LicenseStatus.Invalid;
                    KeyStatus = KeyStatus.Deactivated;
                })
                .OnFailure(StatusCodeToKeyStatus)
                .OnFailure(() => challenge = null);
            return challenge;
        }

        public Task<string> GetOfflineDeactivationChallengeAsync()
        {
            return Task.Run(() => GetOfflineDeactivationChallenge());
        }

        /// <summary>
        /// Null-tolerant bridge from the native output buffer; a null builder ends up as the
        /// placeholder name.
        /// </summary>
        private void SetUserName(StringBuilder userName)
        {
            SetUserName(userName?.ToString());
        }

        private void SetUserName(string userName = null)
        {
            // The placeholder replaces only null. An empty string from the native call is kept as
            // is.
            UserName = userName ?? "<Unknown User>";
        }

        private void SetUserEmail(StringBuilder userEmail)
        {
            SetUserEmail(userEmail?.ToString());
        }

        private void SetUserEmail(string userEmail = null)
        {
            UserEmail = userEmail ?? "<Unknown Email>";
        }

        /// <summary>
        /// Zero, the default and the value left when no expiry is read, becomes the current time;
        /// any other value is read as seconds since the Unix epoch.
        /// </summary>
        private void SetExpiryDate(uint expiryDate = 0)
        {
            ExpiryDate = expiryDate == 0 ? DateTime.Now : expiryDate.UnixEpochToDateTime();
        }

        /// <summary>
        /// Used as the failure callback for activation and deactivation; it logs the old and new
        /// key status before assigning, so the change is traceable.
        /// </summary>
        private void StatusCodeToKeyStatus(LexActivator.StatusCode statusCode)
        {
            var keyStatus = ConvertStatusCodeToKeyStatus(statusCode);
            Log.Info($"LicenseManager - Setting KeyStatus from '{KeyStatus}' to '{keyStatus}' in response to '{statusCode}'.");
            KeyStatus = keyStatus;
        }

        /// <summary>
        /// Translates native failure codes into the key statuses the UI knows. InsideVirtualMachine
        /// and any code not listed give Unknown; both IP and country rejections give WrongRegion,
        /// and local and server trial expiry both give TrialExpired.
        /// </summary>
        protected static KeyStatus ConvertStatusCodeToKeyStatus(LexActivator.StatusCode statusCode)
        {
            switch (statusCode)
            {
                case LexActivator.StatusCode.Expired:
                    return KeyStatus.Expired;
                case LexActivator.StatusCode.Suspended:
                    return KeyStatus.Suspended;
                case LexActivator.StatusCode.GracePeriodOver:
                    return KeyStatus.GracePeriodOver;
                case LexActivator.StatusCode.LocalTrialExpired:
                case LexActivator.StatusCode.TrialExpired:
                    return KeyStatus.TrialExpired;
                case LexActivator.StatusCode.LicenseRevoked:
                    return KeyStatus.Revoked;
                case LexActivator.StatusCode.InvalidLicenseKey:
                    return KeyStatus.InvalidKey;
                case LexActivator.StatusCode.ActivationLimitReached:
                    return KeyStatus.ActivationLimitReached;
                case LexActivator.StatusCode.DeactivationLimitReached:
                    return KeyStatus.DeactivationLimitReached;
                case LexActivator.StatusCode.MachineFingerprintChanged:
                    return KeyStatus.MachineFingerprintChanged;
                case LexActivator.StatusCode.InsideVirtualMachine:
                    break;
                case LexActivator.StatusCode.InvalidIPAddress:
                case LexActivator.StatusCode.InvalidCountry:
                    return KeyStatus.WrongRegion;
                case LexActivator.StatusCode.InvalidOfflineResponseFile:
                    return KeyStatus.InvalidOfflineResponse;
                case LexActivator.StatusCode.OfflineResponseFileExpired:
                    return KeyStatus.OfflineResponseExpired;
                case LexActivator.StatusCode.NoInternetAccess:
                    return KeyStatus.NoInternetAccess;
            }
            return KeyStatus.Unknown;
        }

        /// <summary>
        /// Stores the key in the subclass store and then raises the change notification for Key.
        /// </summary>
        private void StoreLicenseKeyInternal(string licenseKey)
        {
            StoreLicenseKey(licenseKey);
            OnPropertyChanged(nameof(Key));
        }
    }

    /// <summary>
    /// Carries the native status code that made construction fail. The base Exception gets no
    /// message, so ToString reports only the type name and code.
    /// </summary>
    public class LicenseManagerException : Exception
    {
        public LicenseManagerException(LexActivator.StatusCode code)
        {
            Code = code;
        }

        public LexActivator.StatusCode Code { get; }

        public override string ToString()
        {
            return $"{nameof(LicenseManagerException)} - {Code}";
        }
    }

    /// <summary>
    /// Supplies the product id and product data that the manager registers with the native library
    /// at construction.
    /// </summary>
    public interface IProductData
    {
        string ProductData { get; }
        string ProductId { get; }
    }

    /// <summary>
    /// Immutable pair of before and after LicenseStatus values for a status-change notification.
    /// </summary>
    public class LicenseStatusChangedEventArgs : EventArgs
    {
        public LicenseStatus OldStatus { get; }
        public LicenseStatus NewStatus { get; }

        public LicenseStatusChangedEventArgs(LicenseStatus oldStatus, LicenseStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }

    /// <summary>
    /// Immutable pair of before and after KeyStatus values for a key-status change notification.
    /// </summary>
    public class KeyStatusChangedEventArgs : EventArgs
    {
        public KeyStatus OldStatus { get; }
        public KeyStatus NewStatus { get; }

        public KeyStatusChangedEventArgs(KeyStatus oldStatus, KeyStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }

    public static class StatusCodeHelper
    {
        /// <summary>
        ///  extension method on StatusCode which logs the StatusCode and returns an
        ///  extended version of the class, for method chaining
        ///  
        ///  StatusCodeWrapper's OnSuccess/OnFailure overloads return another StatusCodeWrapper as well,
        ///  which makes method chaining possible
        /// </summary>
        public static StatusCodeWrapper<TStatusCode> LogStatusCode<TStatusCode>(this LexActivator.StatusCode statusCode, ILog logger, string method) where TStatusCode : SuccessCode, new()
        {
            // The type argument picks which codes count as success, as
            // LicenseManagerBase.CheckLicense does with SuccessCode.IsLicenseGenuine.
            return new StatusCodeWrapper<TStatusCode>(statusCode, logger, method);
        }

        public static StatusCodeWrapper<SuccessCode.Default> LogStatusCode(this LexActivator.StatusCode statusCode, ILog logger, string method)
        {
            // Shorthand for the common case, where only StatusCode.Success is a success.
            return new StatusCodeWrapper<SuccessCode.Default>(statusCode, logger, method);
        }

        /// <summary>
        /// Adds the seconds to the start of the Unix epoch; for example, 86400 gives a date one day
        /// after that start. The result has unspecified DateTimeKind and is not converted to local
        /// time.
        /// </summary>
        public static DateTime UnixEpochToDateTime(this uint unixEpochTime)
        {
            return new DateTime(1970, 1, 1)
                .AddSeconds(unixEpochTime);
        }
    }

    /// <summary>
    /// Non-generic view of the wrapper so it can be chained without knowing the success-code type;
    /// each member forwards to the generic implementation.
    /// </summary>
    public interface IStatusCodeWrapper
    {
        IStatusCodeWrapper OnSuccess(Action onSuccess);
        IStatusCodeWrapper OnSuccess(Action<LexActivator.StatusCode> onSuccess);
        IStatusCodeWrapper OnFailure(Action onFailure);
        IStatusCodeWrapper OnFailure(Action<LexActivator.StatusCode> onFailure);
        bool IsSuccess();
        bool IsFailure();
    }

    /// <summary>
    /// this is a wrapper to decouple LogStatusCode (for logging) and OnSuccess & OnFailure (for control flow)
    /// 
    /// this class supports method chaining and is immutable
    /// </summary>
    public class StatusCodeWrapper<TSuccessCode> : IStatusCodeWrapper where TSuccessCode : SuccessCode, new()
    {
        private readonly LexActivator.StatusCode _statusCode;

        // cached value
        private readonly bool _isSuccess;

        public StatusCodeWrapper(LexActivator.StatusCode statusCode, ILog logger, string method)
        {
            _statusCode = statusCode;

            // Success is decided once, when the wrapper is built, by a new instance of the
            // success-code set. Every later OnSuccess/OnFailure/IsSuccess call reads this cached
            // flag.
            _isSuccess = new TSuccessCode().IsSuccess(statusCode);

            // Logging happens here, so every wrapped call is logged exactly once whether or not
            // any callback is attached.
            if (_isSuccess)
            {
                logger.Info($"LexActivator.{method} [SUCCESS] : {statusCode}");
            }
            else
            {
                logger.Warn($"LexActivator.{method} [FAILURE] : {statusCode}");
            }
        }

        IStatusCodeWrapper IStatusCodeWrapper.OnSuccess(Action onSuccess) => OnSuccess(onSuccess);
        IStatusCodeWrapper IStatusCodeWrapper.OnSuccess(Action<LexActivator.StatusCode> onSuccess) => OnSuccess(onSuccess);
        IStatusCodeWrapper IStatusCodeWrapper.OnFailure(Action onFailure) => OnFailure(onFailure);
        IStatusCodeWrapper IStatusCodeWrapper.OnFailure(Action<LexActivator.StatusCode> onFailure) => OnFailure(onFailure);

        /// <summary>
        /// runs the callback if and only if this is a success code
        /// </summary>
        public StatusCodeWrapper<TSuccessCode> OnSuccess(Action onSuccess)
        {
            if (_isSuccess)
            {
                onSuccess.Invoke();
            }
            return this;
        }
        public StatusCodeWrapper<TSuccessCode> OnSuccess(Action<LexActivator.StatusCode> onSuccess)
        {
            if (_isSuccess)
            {
                // This overload passes the original status code to the callback, so a handler can
                // tell apart codes that are all accepted as success, such as GracePeriodOver.
                onSuccess.Invoke(_statusCode);
            }
            return this;
        }

        /// <summary>
        /// runs the callback if and only if this is a failure code
        /// </summary>
        public StatusCodeWrapper<TSuccessCode> OnFailure(Action onFailure)
        {
            if (!_isSuccess)
            {
                onFailure.Invoke();
            }
            return this;
        }
        public StatusCodeWrapper<TSuccessCode> OnFailure(Action<LexActivator.StatusCode> onFailure)
        {
            if (!_isSuccess)
            {
                // The method-group callbacks used by the manager, StatusCodeToKeyStatus and
                // Throw.LicenseManagerException, bind to this overload. A throwing callback ends
                // the chain at this point.
                onFailure.Invoke(_statusCode);
            }
            return this;
        }

        public bool IsSuccess() => _isSuccess;

        public bool IsFailure() => !_isSuccess;
    }

    /// <summary>
    /// Both constructors are private, so only the nested classes can derive from it, and the set of
    /// success rules is fixed to those shown.
    /// </summary>
    public abstract class SuccessCode
    {
        private readonly LexActivator.StatusCode[] _successCodes;

        private SuccessCode(params LexActivator.StatusCode[] successCodes)
        {
            _successCodes = successCodes;
        }

        private SuccessCode() { }

        public bool IsSuccess(LexActivator.StatusCode statusCode)
        {
            // Linear membership test over the few accepted codes.
            return _successCodes.Contains(statusCode);
        }

        /// <summary>
        /// by default only StatusCode.Success is considered to be a success status
        /// </summary>
        public sealed class Default : SuccessCode
        {
            public Default() : base(LexActivator.StatusCode.Success) { }
        }

        /// <summary>
        /// IsLicenseGenuine returns StatusCode.GracePeriodOver or StatusCode.Success on success
        /// </summary>
        public sealed class IsLicenseGenuine : SuccessCode
        {
            public IsLicenseGenuine()
                : base(LexActivator.StatusCode.Success, LexActivator.StatusCode.GracePeriodOver) { }
        }
    }

    public static class Throw
    {
        /// <summary>
        /// Expression-bodied helpers that always throw, so the calling code can write guard clauses
        /// and failure callbacks as plain method calls or method groups.
        /// </summary>
        public static void ArgumentNull(string argumentName) => throw new ArgumentNullException(argumentName);
        public static void InvalidArgument(string argumentName) => throw new ArgumentException(argumentName);
        public static void LicenseManagerException(LexActivator.StatusCode code) => throw new TORBEDOR.Licensing.LicenseManagerException(code);
    }
}

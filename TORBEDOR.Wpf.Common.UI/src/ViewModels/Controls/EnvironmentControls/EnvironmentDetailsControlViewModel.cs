/*
 * Edits one database environment profile (name, description, SQL Server address, port and
 * database, authentication mode, credentials, installation folder and default flag) for a WPF
 * view. The constructor copies an optional EnvironmentData into the bound properties. Each
 * validated setter stores a validity flag and re-raises SaveIsEnabled, whose getter also decides
 * whether the connection test button is enabled. Edit takes a snapshot of the current values that
 * Save later passes to the configuration manager together with the new values, and both calls flip
 * the button state through SwitchSaveEditButton. Test runs a connection check in the background
 * and reports the result through the test button and snackbar events, while DeleteEnvironmentAsync
 * removes the profile after confirmation and navigates back to the previous view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Services;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using Caliburn.Micro;
using JetBrains.Annotations;
using TORBEDOR.Wpf.Common.UI.Security;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;

/// <summary>
///     Class for managing the environment details control view model.
/// </summary>
public class EnvironmentDetailsControlViewModel : ViewModelBase
{
    private bool visibilitySaveEnvironment;
    private bool visibilityEditEnvironment;
    private bool visibilityDeleteEnvironment;
    /// <summary>
    /// Flipped by Save and set to true by Edit; nothing in this class reads it.
    /// </summary>
    private bool editIsActive;
    private bool windowsAuthenticationActive;
    private bool isDefaultEnvironment;
    private bool visibilityFolderSelector;
    private ObservableCollection<string> folderPaths;
    /// <summary>
    /// Installation folder that GetCurrentEnvironmentData writes out. It is loaded from the profile
    /// and then overwritten by every FolderChanged callback.
    /// </summary>
    private string selectedFolderPath;
    private string environmentName;
    private string environmentDescription;
    private string environmentServer;
    private int environmentPort;
    private string environmentDatabase;
    private string environmentUser;
    /// <summary>
    /// Holds the plain-text password while editing. It is decrypted from the stored profile on load
    /// and encrypted again only when a new EnvironmentData is built.
    /// </summary>
    private string password;
    private FolderSelectorControlViewModel folderSelectorControlViewModel;
    private TestButtonControlViewModel testButtonControlViewModel;
    /// <summary>
    /// Snapshot taken by Edit and passed to SaveEnvironment as the prior state. It stays null when
    /// Save runs without an earlier Edit, as it does for a new profile.
    /// </summary>
    private EnvironmentData oldEnvironmentData;
    /// <summary>
    /// Page to return to after a delete.
    /// </summary>
    private readonly ViewModelBase previousViewModel;
    /// <summary>
    /// Pairs Decrypt in the constructor with Encrypt in GetCurrentEnvironmentData, so stored
    /// profiles only ever receive the encrypted form from this class.
    /// </summary>
    private readonly CryptoHelper cryptoHelper = new CryptoHelper();


    /// <summary>
    ///     Gets or sets the milliseconds the test button controls should be visible.
    /// </summary>
    public int MilliSecondsToAppear { get; set; } = 3000;

    /// <summary>
    ///     Initializes a new instance of the <see cref="EnvironmentDetailsControlViewModel" /> class.
    /// </summary>
    /// <param name="eventAggregator">The event aggregator.</param>
    /// <param name="validationService">The validation service.</param>
    /// <param name="dialogHandler">The dialog handler.</param>
    /// <param name="windowManager">The window manager.</param>
    /// <param name="configurationManager">The configuration manager.</param>
    /// <param name="previousViewModel">The previous view model.</param>
    /// <param name="environmentData">The environment data.</param>
    public EnvironmentDetailsControlViewModel([NotNull] IEventAggregator eventAggregator,
        [NotNull] IValidationService validationService, [NotNull] IDialogHandler dialogHandler,
        [NotNull] IWindowManager windowManager, [NotNull] IEnvironmentConfigurationManager configurationManager,
        [NotNull] ViewModelBase previousViewModel,
        [CanBeNull] EnvironmentData environmentData = null) 
        : base(eventAggregator, validationService, dialogHandler, windowManager)
    {
        // These defaults are set before any profile data is loaded, so a new profile starts with
        // Windows authentication on and port 1433. Because the values go through the property
        // setters, the port is validated immediately.
        WindowsAuthenticationActive = true;
        EnvironmentPort = 1433;

        ConfigurationManager = configurationManager;

        // Kept as given, including null. DeleteEnvironmentAsync later checks this value to tell a
        // stored profile from an unsaved one.
        EnvironmentData = environmentData;
        if (EnvironmentData != null)
        {
            EnvironmentName = EnvironmentData.Name;
            EnvironmentDescription = EnvironmentData.Description;
            EnvironmentServer = EnvironmentData.Server;
            EnvironmentPort = EnvironmentData.Port;
            EnvironmentDatabase = EnvironmentData.Database;
            WindowsAuthenticationActive = EnvironmentData.WindowsAuthentication;
            IsDefaultEnvironment = EnvironmentData.Default;
            // Assigned to the field directly because there is no property wrapper and no
            // validation for the folder.
            selectedFolderPath = EnvironmentData.InstallationFolder;
            // Under Windows authentication the stored user and password are ignored and both
            // fields start empty, so Decrypt is only called for SQL-authentication profiles.
            EnvironmentUser = EnvironmentData.WindowsAuthentication ? string.Empty : EnvironmentData.EnvironmentUser;
            Password = EnvironmentData.WindowsAuthentication ? string.Empty : cryptoHelper.Decrypt(EnvironmentData.Password);
        }

        // The selector is seeded with the profile's folder, or with null for a new profile. Its
        // FolderChanged callback is the only way selectedFolderPath changes after construction.
        FolderSelectorControlViewModel = new FolderSelectorControlViewModel(eventAggregator, validationService,
            dialogHandler, windowManager, environmentData?.InstallationFolder, false)
        {
            FolderChanged = FolderChanged
        };

        // Test is handed to the button view model as its action, so clicking the button runs Test
        // on this instance.
        TestButtonControlViewModel = new TestButtonControlViewModel(eventAggregator, validationService, dialogHandler,
            windowManager, Test);

        // Starting with all three visibility flags false, this call sets Edit to false, Delete to
        // true and Save to true.
        SwitchSaveEditButton();

        // Must run after SwitchSaveEditButton so that, for a profile with no name, it can override
        // Delete back to false while keeping Save true.
        CheckNewEnvironment();

        this.previousViewModel = previousViewModel;
    }

    public override string ViewName { get; set; }
    public EnvironmentData EnvironmentData { get; set; }
    /// <summary>
    /// The *IsValid flags below are written by the validated setters. They are read by
    /// SaveIsEnabled, except EnvironmentPasswordIsValid, which that getter does not consult.
    /// </summary>
    public bool EnvironmentPasswordIsValid { get; set; }
    public bool EnvironmentNameIsValid { get; set; }
    public bool EnvironmentDatabaseIsValid { get; set; }
    public bool EnvironmentDescriptionIsValid { get; set; }
    public bool EnvironmentPortIsValid { get; set; }
    public bool EnvironmentServerIsValid { get; set; }
    public IEnvironmentConfigurationManager ConfigurationManager { get; set; }
    public ObservableCollection<string> FolderPaths
    {
        get => folderPaths;
        set => Set(ref folderPaths, value);
    }

    public string EnvironmentName
    {
        get => environmentName;
        set
        {
            Set(ref environmentName, value);
            // Validity is stored before SaveIsEnabled is re-raised, so the getter that the
            // notification triggers sees the new flag.
            EnvironmentNameIsValid = ValidateString(value, nameof(EnvironmentName));
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public string EnvironmentDescription
    {
        get => environmentDescription;
        set
        {
            Set(ref environmentDescription, value);
            EnvironmentDescriptionIsValid = ValidateString(value, nameof(EnvironmentDescription));
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public string EnvironmentServer
    {
        get => environmentServer;
        set
        {
            Set(ref environmentServer, value);
            EnvironmentServerIsValid = ValidateServer(value, nameof(EnvironmentServer));
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public int EnvironmentPort
    {
        get => environmentPort;
        set
        {
            Set(ref environmentPort, value);
            // The port is validated as its decimal text, for example 1433 becomes "1433".
            EnvironmentPortIsValid = ValidatePort(value.ToString(), nameof(EnvironmentPort));
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public string EnvironmentDatabase
    {
        get => environmentDatabase;
        set
        {
            Set(ref environmentDatabase, value);
            EnvironmentDatabaseIsValid = ValidateString(value, nameof(EnvironmentDatabase));
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public string EnvironmentUser
    {
        get => environmentUser;
        set => Set(ref environmentUser, value);
    }

    public string Password
    {
        get => password;
        set
        {
            Set(ref password, value);
            EnvironmentPasswordIsValid = ValidatePassword(value, nameof(Password));
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public bool WindowsAuthenticationActive
    {
        get => windowsAuthenticationActive;
        set
        {
            Set(ref windowsAuthenticationActive, value);
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }
    public bool IsDefaultEnvironment
    {
        get => isDefaultEnvironment;
        set
        {
            Set(ref isDefaultEnvironment, value);
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public bool VisibilitySaveEnvironment
    {
        get => visibilitySaveEnvironment;
        set
        {
            Set(ref visibilitySaveEnvironment, value);
            NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        }
    }

    public bool VisibilityEditEnvironment
    {
        get => visibilityEditEnvironment;
        set
        {
            Set(ref visibilityEditEnvironment, value);
            NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        }
    }

    public bool VisibilityDeleteEnvironment
    {
        get => visibilityDeleteEnvironment;
        set
        {
            Set(ref visibilityDeleteEnvironment, value);
            NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        }
    }

    public bool VisibilityFolderSelector
    {
        get => visibilityFolderSelector;
        set
        {
            Set(ref visibilityFolderSelector, value);
            NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        }
    }

    /// <summary>
    /// With the two states produced by SwitchSaveEditButton, this is true in the (Save = true, Edit
    /// = false) state and false in the (Save = false, Edit = true) state reached by Edit.
    /// </summary>
    public bool IsEnvironmentViewEnabled => VisibilitySaveEnvironment || !VisibilityEditEnvironment;

    public bool SaveIsEnabled
    {
        get
        {
            // The getter sets the test button's enablement as a side effect. It clears it first,
            // so every early return below leaves testing disabled.
            TestButtonControlViewModel.TestIsEnabled = false;

            if (!EnvironmentNameIsValid || !EnvironmentDescriptionIsValid || !EnvironmentServerIsValid ||
                !EnvironmentPortIsValid || !EnvironmentDatabaseIsValid)
            {
                return false;
            }

            // Valid but empty fields still block saving, and so does a port of 0.
            if (string.IsNullOrEmpty(EnvironmentName) ||
                string.IsNullOrEmpty(EnvironmentDescription) ||
                string.IsNullOrEmpty(EnvironmentServer) ||
                EnvironmentPort == 0 ||
                string.IsNullOrEmpty(EnvironmentDatabase))
            {
                return false;
            }

            // With Windows authentication no credentials are needed. Both saving and testing then
            // depend only on the Save button being visible.
            if (WindowsAuthenticationActive)
            {
                TestButtonControlViewModel.TestIsEnabled = VisibilitySaveEnvironment;
                return VisibilitySaveEnvironment;
            }

            // With SQL authentication, testing and saving require a non-empty user and password.
            // For example, a user with an empty password returns false here.
            TestButtonControlViewModel.TestIsEnabled = 
                !string.IsNullOrEmpty(EnvironmentUser) &&
                !string.IsNullOrEmpty(Password);

            return !string.IsNullOrEmpty(EnvironmentUser) &&
                   !string.IsNullOrEmpty(Password);
        }
    }

    public FolderSelectorControlViewModel FolderSelectorControlViewModel
    {
        get => folderSelectorControlViewModel;
        set
        {
            Set(ref folderSelectorControlViewModel, value);
            NotifyOfPropertyChange(() => SaveIsEnabled);
        }
    }

    public TestButtonControlViewModel TestButtonControlViewModel
    {
        get => testButtonControlViewModel;
        set => Set(ref testButtonControlViewModel, value);
    }

    /// <summary>
    /// Persists the current values, encrypting the password, along with any snapshot from Edit. It
    /// then flips the button state back and disables testing.
    /// </summary>
    public void Save()
    {
        ConfigurationManager.SaveEnvironment(GetCurrentEnvironmentData(), oldEnvironmentData);
        editIsActive = !editIsActive;

        EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent("Environment saved!", SnackbarEvent.DefaultDurationSeconds));

        SwitchSaveEditButton();
        NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        NotifyOfPropertyChange(() => SaveIsEnabled);
        // Set after the SaveIsEnabled notification, so the test button ends up disabled even if a
        // binding re-read the getter in between.
        TestButtonControlViewModel.TestIsEnabled = false;
    }

    /// <summary>
    /// Flips the button state and snapshots the values before the user changes them, so Save can
    /// give the configuration manager both the old and the new data.
    /// </summary>
    public void Edit()
    {
        SwitchSaveEditButton();
        NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        oldEnvironmentData = GetCurrentEnvironmentData();
        editIsActive = true;

        // Testing is enabled here without evaluating the SaveIsEnabled conditions.
        TestButtonControlViewModel.TestIsEnabled = true;
    }

    public void Test()
    {
        TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.Progress);

        // Port 1433 is left out of the data source, so server "db01" gives "db01". Any other port
        // is appended after a comma, so "db01" with 1500 gives "db01,1500".
        var sqlConnectionData = new SqlConnectionData
        {
            DataSource = EnvironmentPort == 1433 ? EnvironmentServer : $"{EnvironmentServer},{EnvironmentPort}",
            DatabaseName = EnvironmentDatabase,
            IntegratedSecurity = WindowsAuthenticationActive,
        };

        // Credentials are attached only for SQL authentication. Otherwise the test relies on
        // IntegratedSecurity alone.
        if (!WindowsAuthenticationActive)
        {
            sqlConnectionData.Username = EnvironmentUser;
            sqlConnectionData.Password = Password;
        }

        // A new service instance is created for each test run.
        IDatabaseService databaseService = new DatabaseService();
        // The continuation has no scheduler argument, so it runs on a thread-pool thread. Reading
        // connectionTest.Result here does not block the UI, and neither does the sleep below. Snackbar
        // messages are marshalled through PublishOnUIThread.
        databaseService.TestDbConnectionAsync(sqlConnectionData).ContinueWith(connectionTest =>
        {
            // Both branches follow the same sequence: show Passed or Failed, post a snackbar whose
            // OK action resets the button, then reset it anyway after MilliSecondsToAppear (3000
            // ms by default).
            if (connectionTest.Result)
            {
                TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.Passed);
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(
                    "Connection could be established", 
                    "OK", () =>
                    {
                        TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.NotStarted);
                    }, SnackbarEvent.DefaultDurationSeconds));
                Thread.Sleep(MilliSecondsToAppear);
                TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.NotStarted);
            }
            else
            {
                TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.Failed);
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(
                    "Connection could not be established", 
                    "OK", () =>
                    {
                        TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.NotStarted);
                    }, SnackbarEvent.DefaultDurationSeconds));
                Thread.Sleep(MilliSecondsToAppear);
                TestButtonControlViewModel.ChangeVisibilityState(TestStateEnum.NotStarted);
            }
        });
    }

    /// <summary>
    /// Callback handed to the folder selector in the constructor.
    /// </summary>
    private void FolderChanged(string changedFolder)
    {
        // A folder picked through the selector replaces the profile's own in selectedFolderPath,
        // and from there in the saved data.
        selectedFolderPath = changedFolder;
    }

    /// <summary>
    /// The dialog result is cast to bool, and nothing is deleted unless the user confirms with YES.
    /// </summary>
    public async void DeleteEnvironmentAsync()
    {
        var result = await DialogHandler.ShowDialogWithResult("Are you sure you want to delete the Environment?",
                                    "YES", "NO");
        if ((bool)result)
        {
            if (EnvironmentData != null)
            {
                ConfigurationManager.DeleteEnvironment(EnvironmentData);
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent("Environment deleted!", SnackbarEvent.DefaultDurationSeconds));
            }
            else
            {
                // For a profile that was never loaded, the current field values become
                // EnvironmentData. The delete then has a target, and the Default check below has a
                // non-null object to read.
                EnvironmentData = GetCurrentEnvironmentData();
                ConfigurationManager.DeleteEnvironment(EnvironmentData);
                EventAggregator.PublishOnUIThreadAsync(new SnackbarEvent("Environment deleted!", SnackbarEvent.DefaultDurationSeconds));
            }

            // After the default profile is deleted, passing null makes sure the first remaining
            // one is the default.
            if (EnvironmentData.Default)
            {
                ConfigurationManager.MakeEnvironmentDefault(null);
            }

            // Both events are published to return to the page that opened this one: PageEvent with
            // the previous view model, and NavigationEvent with the previous view model and this
            // one.
            if (previousViewModel != null)
            {
                EventAggregator.PublishOnUIThreadAsync(new PageEvent(previousViewModel, true));
                EventAggregator.PublishOnUIThreadAsync(new NavigationEvent(previousViewModel, this));
            }
        }
    }

    /// <summary>
    /// Toggles between two states. From (Save = true, Edit = false, Delete = true) it goes to (Save
    /// = false, Edit = true, Delete = false), and back again. Edit is assigned first because Delete
    /// is derived from its new value and Save from its old value.
    /// </summary>
    private void SwitchSaveEditButton()
    {
        VisibilityEditEnvironment = VisibilitySaveEnvironment;
        VisibilityDeleteEnvironment = !VisibilityEditEnvironment;
        VisibilitySaveEnvironment = !VisibilitySaveEnvironment;
    }

    /// <summary>
    /// A null name is taken to mean a profile that has not been stored yet. Such a profile shows
    /// Save but no Delete.
    /// </summary>
    private void CheckNewEnvironment()
    {
        if (EnvironmentName == null)
        {
            VisibilityDeleteEnvironment = false;
            VisibilitySaveEnvironment = true;
            NotifyOfPropertyChange(() => SaveIsEnabled);
            NotifyOfPropertyChange(() => IsEnvironmentViewEnabled);
        }
    }

    /// <summary>
    /// Builds a new EnvironmentData from the current fields on each call. The password is encrypted
    /// and the folder comes from selectedFolderPath. It is used by Save, Edit and the delete of an
    /// unsaved profile.
    /// </summary>
    private EnvironmentData GetCurrentEnvironmentData()
    {
        return new EnvironmentData
        {
            Name = EnvironmentName,
            Description = EnvironmentDescription,
            Server = EnvironmentServer,
            Port = EnvironmentPort,
            Database = EnvironmentDatabase,
            WindowsAuthentication = WindowsAuthenticationActive,
            EnvironmentUser = EnvironmentUser,
            Password = cryptoHelper.Encrypt(Password),
            InstallationFolder = selectedFolderPath,
            Default = IsDefaultEnvironment
        };
    }

    /// <summary>
    /// The four validators share one pattern: call ValidationService and record any messages under
    /// the property's name through IfInvalidAddToValidationErrors. The returned flag is then stored
    /// by the caller.
    /// </summary>
    private bool ValidateString(string stringToValidate, string propertyKey)
    {
        // The string is checked for special characters, as the service method name indicates.
        var isValid = ValidationService.ValidateStringForSpecialCharacters(stringToValidate, out var messages);
        IfInvalidAddToValidationErrors(isValid, propertyKey, messages);
        return isValid;
    }

    private bool ValidatePort(string stringToValidate, string propertyKey)
    {
        // The port is validated in the same way as the other fields, but through the service's
        // port check.
        var isValid = ValidationService.ValidatePort(stringToValidate, out var messages);
        IfInvalidAddToValidationErrors(isValid, propertyKey, messages);
        return isValid;
    }

    /// <summary>
    /// The server address uses its own service check rather than the special-character string
    /// check.
    /// </summary>
    private bool ValidateServer(string stringToValidate, string propertyKey)
    {
        var isValid = ValidationService.ValidateServer(stringToValidate, out var messages);
        IfInvalidAddToValidationErrors(isValid, propertyKey, messages);
        return isValid;
    }

    /// <summary>
    /// Passwords go through their own service check, and the result lands in
    /// EnvironmentPasswordIsValid.
    /// </summary>
    private bool ValidatePassword(string stringToValidate, string propertyKey)
    {
        var isValid = ValidationService.ValidatePassword(stringToValidate, out var messages);
        IfInvalidAddToValidationErrors(isValid, propertyKey, messages);
        return isValid;
    }
}

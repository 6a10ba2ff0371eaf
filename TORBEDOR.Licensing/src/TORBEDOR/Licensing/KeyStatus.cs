/*
 * Lists the states a license key can be in as fixed integer codes from -1 to 16; Unknown is 0, so
 * an uninitialized KeyStatus reads as Unknown.
 */
namespace TORBEDOR.Licensing
{
    public enum KeyStatus
    {
        InvalidKey = -1,
        Unknown = 0,
        Activating = 1,
        Activated = 2,
        Deactivating = 3,
        Deactivated = 4,
        Expired = 5,
        Suspended = 6,
        GracePeriodOver = 7,
        TrialExpired = 8,
        Revoked = 9,
        ActivationLimitReached = 10,
        MachineFingerprintChanged = 11,
        WrongRegion = 12,
        DeactivationLimitReached = 13,

        InvalidOfflineResponse = 14,
        OfflineResponseExpired = 15,

        NoInternetAccess = 16
    }
}

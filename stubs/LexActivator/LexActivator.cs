// Stand-in for the LexActivator licence activation library (the client of a licence server),
// which no registry here serves. Only the members that TORBEDOR.Licensing (AM.Licensing) calls. There is no
// licence server behind it: every call refuses with a failure status and nothing can make a call
// succeed, so no product is ever activated, validated or given a key through it.

using System.Text;

/// <summary>
/// Licence activation calls. Every call returns <see cref="StatusCode.Fail"/> and leaves its
/// output arguments empty.
/// </summary>
public static class LexActivator
{
    /// <summary>
    /// Where activation data is kept.
    /// </summary>
    public enum PermissionFlags : uint
    {
        User = 1,
        System = 2,
        AllUsers = 3
    }

    /// <summary>
    /// Results of the calls.
    /// </summary>
    public enum StatusCode : uint
    {
        Success = 0,
        Fail = 1,
        Expired = 20,
        Suspended = 21,
        GracePeriodOver = 22,
        TrialExpired = 25,
        LocalTrialExpired = 26,
        NoInternetAccess = 41,
        InvalidOfflineResponseFile = 47,
        OfflineResponseFileExpired = 48,
        ActivationLimitReached = 56,
        LicenseRevoked = 58,
        InvalidLicenseKey = 59,
        DeactivationLimitReached = 61,
        InvalidCountry = 65,
        InvalidIPAddress = 66,
        MachineFingerprintChanged = 68,
        InsideVirtualMachine = 69
    }

    /// <summary>
    /// The refusal that every call gives.
    /// </summary>
    private static StatusCode Refuse()
    {
        return StatusCode.Fail;
    }

    public static StatusCode SetProductData(string productData) => Refuse();

    public static StatusCode SetProductId(string productId, PermissionFlags flags) => Refuse();

    public static StatusCode SetLicenseKey(string licenseKey) => Refuse();

    public static StatusCode SetNetworkProxy(string proxy) => Refuse();

    public static StatusCode SetTrialActivationMetadata(string key, string value) => Refuse();

    public static StatusCode GetLicenseKey(StringBuilder licenseKey, int length) => Refuse();

    public static StatusCode GetLicenseUserName(StringBuilder name, int length) => Refuse();

    public static StatusCode GetLicenseUserEmail(StringBuilder email, int length) => Refuse();

    public static StatusCode GetLicenseExpiryDate(ref uint expiryDate) => Refuse();

    public static StatusCode GetTrialActivationMetadata(string key, StringBuilder value, int length) => Refuse();

    public static StatusCode GetTrialExpiryDate(ref uint trialExpiryDate) => Refuse();

    public static StatusCode IsLicenseGenuine() => Refuse();

    public static StatusCode IsTrialGenuine() => Refuse();

    public static StatusCode ActivateLicense() => Refuse();

    public static StatusCode ActivateLicenseOffline(string filePath) => Refuse();

    public static StatusCode ActivateTrial() => Refuse();

    public static StatusCode DeactivateLicense() => Refuse();

    public static StatusCode GenerateOfflineActivationRequest(string filePath) => Refuse();

    public static StatusCode GenerateOfflineDeactivationRequest(string filePath) => Refuse();
}

namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Validation result content
    /// </summary>
    public class ValidationResultContent
    {
        /// <summary>
        ///Titles for validation result dialog
        /// </summary>
        public class Titles
        {
            /// <summary>
            /// Dialog title for license suspended errors
            /// </summary>
            public const string LicenseSuspended = "License suspended";
            /// <summary>
            /// Dialog title for license revoked errors
            /// </summary>
            public const string LicenseRevoked = "License revoked";
            /// <summary>
            /// Dialog title for activation limit reached errors
            /// </summary>
            public const string ActivationLimitReached = "Activation Limit Reached";
            /// <summary>
            /// Dialog title for license expired errors
            /// </summary>
            public const string LicenseExpired = "License expired";
            /// <summary>
            /// Fallback dialog title
            /// </summary>
            public const string DefaultTitle = "License Activation failed";
        }

        /// <summary>
        /// Reasons for validation dialog
        /// </summary>
        public class Reasons
        {
            /// <summary>
            /// Dialog reason for license suspended errors
            /// </summary>
            public const string LicenseSuspended = "Your license has suspended. ";
            /// <summary>
            /// Dialog reason for license revoked errors
            /// </summary>
            public const string LicenseRevoked = "Your license has been revoked. ";
            /// <summary>
            /// Dialog reason for activation limit reached errors
            /// </summary>
            public const string ActivationLimitReached = "You have reached your activation limit.";
            /// <summary>
            /// Dialog reason for license expired errors
            /// </summary>
            public const string LicenseExpired = "Your license has expired. ";
        }
    }
}

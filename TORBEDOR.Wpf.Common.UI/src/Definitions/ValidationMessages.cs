namespace TORBEDOR.Wpf.Common.UI.Definitions
{
    /// <summary>
    /// Messages of the validation rules.
    /// </summary>
    public static class ValidationMessages
    {
        /// <summary>An e-mail address is missing.</summary>
        public const string EmailAddressRequired = "E-mail address is required.";

        /// <summary>An e-mail address has the wrong form.</summary>
        public const string EmailAddressInvalid = "E-mail address is not valid.";

        /// <summary>A password is missing.</summary>
        public const string PasswordRequired = "Password is required.";

        /// <summary>A port is not a number from 0 to 65535.</summary>
        public const string PortInvalid = "Port must be a number from 0 to 65535.";

        /// <summary>A text holds special characters.</summary>
        public const string SpecialCharacters =
            "Only letters, digits, spaces and the characters - _ . are allowed.";

        /// <summary>A server name has the wrong form.</summary>
        public const string ServerInvalid =
            "Server must be a host name or IP address, optionally followed by \\instance and/or ,port.";
    }
}

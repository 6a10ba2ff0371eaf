/*
 * Checks single form values against fixed rules and patterns. Each method starts a fresh message
 * list, adds at most one message, and returns true only when that list stays empty, so the result
 * and the messages always agree.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TORBEDOR.Wpf.Common.UI.Definitions;

namespace TORBEDOR.Wpf.Common.UI.Validations
{
    /// <summary>
    /// The validation rules of the login, proxy and environment forms. Each rule returns whether the input is
    /// valid and gives its messages (empty when valid). The environment rules let an empty value pass: the form
    /// checks required fields on its own.
    /// </summary>
    public class ValidationService : IValidationService
    {
        private static readonly Regex EmailRegex =
            new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

        /// <summary>
        /// The pattern allows only letters, digits, whitespace, hyphen, underscore and dot, and the
        /// * lets an empty string match.
        /// </summary>
        private static readonly Regex NoSpecialCharactersRegex =
            new Regex(@"^[\p{L}\p{N}\s\-_.]*$", RegexOptions.Compiled);

        /// <summary>
        /// The pattern takes a host name, an optional \instance and an optional ,port of one to
        /// five digits: "db-01\SQL$X,1433" passes, and the port digits are not range-checked, so
        /// ",99999" also passes.
        /// </summary>
        private static readonly Regex ServerRegex =
            new Regex(@"^[\p{L}\p{N}\-_.]+(\\[\p{L}\p{N}\-_$]+)?(,\d{1,5})?$", RegexOptions.Compiled);

        /// <inheritdoc />
        public bool ValidateEmailAddress(string emailAddress, out ICollection<string> validationErrors)
        {
            validationErrors = new List<string>();
            // A whitespace-only value counts as missing, and the address is trimmed before
            // matching, so surrounding spaces are accepted.
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                validationErrors.Add(ValidationMessages.EmailAddressRequired);
            }
            else if (!EmailRegex.IsMatch(emailAddress.Trim()))
            {
                validationErrors.Add(ValidationMessages.EmailAddressInvalid);
            }

            return validationErrors.Count == 0;
        }

        /// <inheritdoc />
        public bool ValidatePassword(string password, out ICollection<string> validationErrors)
        {
            validationErrors = new List<string>();
            // Only emptiness is checked, so a whitespace-only password is valid.
            if (string.IsNullOrEmpty(password))
            {
                validationErrors.Add(ValidationMessages.PasswordRequired);
            }

            return validationErrors.Count == 0;
        }

        /// <inheritdoc />
        public bool ValidatePort(string port, out ICollection<string> validationErrors)
        {
            validationErrors = new List<string>();
            // An empty port passes; otherwise it must parse as a ushort (0 to 65535): "8080"
            // passes, while "70000" and "-1" fail.
            if (!string.IsNullOrEmpty(port) && !ushort.TryParse(port, out _))
            {
                validationErrors.Add(ValidationMessages.PortInvalid);
            }

            return validationErrors.Count == 0;
        }

        /// <inheritdoc />
        public bool ValidateStringForSpecialCharacters(string inputString, out ICollection<string> validationErrors)
        {
            validationErrors = new List<string>();
            if (!string.IsNullOrEmpty(inputString) && !NoSpecialCharactersRegex.IsMatch(inputString))
            {
                validationErrors.Add(ValidationMessages.SpecialCharacters);
            }

            return validationErrors.Count == 0;
        }

        /// <inheritdoc />
        public bool ValidateServer(string inputString, out ICollection<string> validationErrors)
        {
            validationErrors = new List<string>();
            if (!string.IsNullOrEmpty(inputString) && !ServerRegex.IsMatch(inputString))
            {
                validationErrors.Add(ValidationMessages.ServerInvalid);
            }

            return validationErrors.Count == 0;
        }
    }
}

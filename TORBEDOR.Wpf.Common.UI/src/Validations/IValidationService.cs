/*
 * Contract for validating input strings: email address, password, port, special characters and
 * server. Each method returns whether the input is valid and hands back error messages through its
 * out collection.
 */
using System.Collections.Generic;

namespace TORBEDOR.Wpf.Common.UI.Validations
{
    public interface IValidationService
    {
        bool ValidateEmailAddress(string emailAddress, out ICollection<string> validationErrors);

        bool ValidatePassword(string password, out ICollection<string> validationErrors);

        bool ValidatePort(string port, out ICollection<string> validationErrors);

        bool ValidateStringForSpecialCharacters(string inputString, out ICollection<string> validationErrors);

        bool ValidateServer(string inputString, out ICollection<string> validationErrors);
    }
}

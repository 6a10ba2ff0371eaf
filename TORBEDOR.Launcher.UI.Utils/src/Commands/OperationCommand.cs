using System.Windows.Input;

namespace TORBEDOR.Launcher.UI.Utils.Commands
{
    /// <summary>
    /// Model for an operation control
    /// </summary>
    public class OperationCommand
    {
        /// <summary>
        /// Constructor of this type
        /// </summary>
        /// <param name="identifier">The corresponding key identifier of the operation</param>
        /// <param name="command">The command to be executed associated with identifier</param>
        /// <param name="displayName">The display name of the command</param>
        public OperationCommand(string identifier, ICommand command, string displayName)
        {
            Command     = command;
            // Null, empty or whitespace-only display names fall back to the identifier, so
            // ("Open", cmd, " ") shows "Open".
            DisplayName = string.IsNullOrWhiteSpace(displayName) ? identifier : displayName;
            // The control matches this against OperationStatusEnum names ordinally and
            // case-sensitively, so it must be spelled exactly like the enum member, e.g. "Update".
            Identifier  = identifier;
        }

        /// <summary>
        /// Corresponds mainly to the <see cref="Enums.OperationStatusEnum"/>; 
        /// use as container for commands with same operational status but separated by a display name
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// Name of the command
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Associated command corresponding to the identifier
        /// </summary>
        public ICommand Command { get; }
    }
}

/*
 * Holds the callback type a checkbox dialog invokes with the checkbox's new state.
 */
namespace TORBEDOR.Launcher.UI.Delegates
{
    public class DialogDelegates
    {
        public delegate void CheckboxChecked(bool isChecked);
    }
}

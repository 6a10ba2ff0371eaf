/*
 * Pairs a title with a reason; the constructor sets both and they stay writable.
 */
namespace TORBEDOR.Launcher.Logic.Base.Data
{
    public class ValidationResult
    {
        public ValidationResult(string title, string reason)
        {
            this.Title = title;
            this.Reason = reason;
        }

        public string Title { get; set; }

        public string Reason { get; set; }
    }
}

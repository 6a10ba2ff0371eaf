// Stand-in for MaterialDesignExtensions.Model.IStep (not served here): one step of a stepper.

namespace MaterialDesignExtensions.Model
{
    /// <summary>
    /// One step of a stepper.
    /// </summary>
    public interface IStep
    {
        /// <summary>The step's content (its view model).</summary>
        object Content { get; }
    }
}

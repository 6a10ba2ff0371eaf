// Stand-in for MaterialDesignExtensions.Model.ITextBoxSuggestionsSource (not served here): the source of a search
// box's suggestions.

using System.Collections.Generic;

namespace MaterialDesignExtensions.Model
{
    /// <summary>
    /// Gives the suggestions for a search text.
    /// </summary>
    public interface ITextBoxSuggestionsSource
    {
        /// <summary>
        /// Returns the suggestions for a search text.
        /// </summary>
        /// <param name="searchTerm">The search text.</param>
        /// <returns>The suggestions.</returns>
        IList<string> Search(string searchTerm);
    }
}

/*
 * Turns an exception and its chain of inner exceptions into one newline-separated text, outermost
 * first. FromHierarchy walks the chain lazily and stops at the first null InnerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORBEDOR.Launcher.Logic.Exceptions
{
    /// <summary>
    /// Extension for exceptions
    /// </summary>
    public static class ExceptionExtension
    {
        /// <summary>
        /// Method that recursive collects the exception messages from the inner exception
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="withStackTrace"></param>
        public static string GetAllMessages(this Exception exception, bool withStackTrace = false)
        {
            // For example, an outer "A" wrapping "B" gives "A", a newline, then "B". With
            // withStackTrace, each message is followed by its own stack trace. A null exception
            // yields an empty string.
            var messages = exception.FromHierarchy(ex => ex.InnerException).Select(ex => withStackTrace ? ex.Message+Environment.NewLine+ex.StackTrace : ex.Message);
            return string.Join(Environment.NewLine, messages);
        }

        private static IEnumerable<TSource> FromHierarchy<TSource>(this TSource source,
            Func<TSource, TSource> nextItem,
            Func<TSource, bool> canContinue)
        {
            // Yields source first, then each nextItem result, stopping before the first item the
            // predicate rejects.
            for (var current = source; canContinue(current); current = nextItem(current))
            {
                yield return current;
            }
        }

        private static IEnumerable<TSource> FromHierarchy<TSource>(this TSource source,
            Func<TSource, TSource> nextItem)
            where TSource : class
        {
            return FromHierarchy(source, nextItem, s => s != null);
        }
    }
}

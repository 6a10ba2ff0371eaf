/*
 * Formats an exception and its chain of inner exceptions into one text block and sends it to the
 * log as a single error entry. WriteToLog walks the InnerException chain and passes a growing
 * nesting level to AppendException. AppendException indents by two spaces per level and writes the
 * type name. It then writes the message and the stack trace through the two line-splitting
 * helpers.
 */
using System;
using System.Text;

using TORBEDOR.Licensing;

namespace TORBEDOR.Licensing
{
    /// <summary>
    /// Assists in writing an exception to the log.
    /// </summary>
    public static class ExceptionLogHelper
    {
        private static StringBuilder AppendStackTrace(this StringBuilder stringBuilder, string indent, Exception e)
        {
            // A null StackTrace, as on an exception that was never thrown, becomes one empty
            // indented line. Splitting on '\n' leaves any '\r' at the line ends.
            foreach (string line in (e.StackTrace ?? string.Empty).Split('\n'))
            {
                stringBuilder.AppendLine(indent + line);
            }

            return stringBuilder;
        }

        private static StringBuilder AppendMessage(this StringBuilder stringBuilder, string indent, Exception e)
        {
            foreach (string line in e.Message.Split('\n'))
            {
                stringBuilder.AppendLine(indent + line);
            }

            return stringBuilder;
        }

        private static StringBuilder AppendException(this StringBuilder stringBuilder, int level, Exception e)
        {
            // At level 1 this gives indents of 2, 4 and 6 spaces for the header, the section
            // labels and the content.
            string indent0 = new string(' ', level * 2);
            string indent1 = new string(' ', 2 + level * 2);
            string indent2 = new string(' ', 4 + level * 2);

            stringBuilder.AppendLine(indent0 + "Exception '" + e.GetType().Name + "':");

            AppendMessage(stringBuilder.AppendLine(indent1 + "Message:"), indent2, e)
                .AppendLine();

            AppendStackTrace(stringBuilder.AppendLine(indent1 + "StackTrace:"), indent2, e)
                .AppendLine();

            return stringBuilder;
        }

        /// <summary>
        /// Writes to log.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="log">The log.</param>
        public static void WriteToLog(this Exception exception, ILog log)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine("An exception occured.");

            int level = 0;

            while (exception != null)
            {
                AppendException(stringBuilder, level, exception)
                    .AppendLine();

                level++;
                exception = exception.InnerException;
            }

            // The closing marker has one '#' per exception written, so an exception with one inner
            // exception ends with '##'.
            stringBuilder.AppendLine(new string('#', level));

            log.Error(stringBuilder.ToString());
        }
    }
}

/*
 * Implements Prism's logger interface by building each entry as one invariant-culture line with
 * the category in upper case, the message, the priority and a timestamp.
 */
using System;
using System.Globalization;
using Prism.Logging;

namespace Cyrivia.Services.Infrastructure.Impl
{
    internal class DebugLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
#pragma warning disable 219
            // Argument 0, the time, is printed last using the "u" universal sortable pattern,
            // after category, message and priority.
            var logMessage = string.Format(CultureInfo.InvariantCulture, "{1}: {2}. Priority: {3}. Timestamp:{0:u}", DateTime.Now, category.ToString().ToUpper(), message, priority);
#pragma warning restore 219
        }
    }
}

/*
 * Collects exception messages, one per line: every inner exception's message when the aggregate
 * has any, otherwise the single inner exception's message, otherwise the aggregate's own.
 */
using System.Linq;
using System.Text;

namespace GarroLix.Utilities
{
    internal static class Extensions
    {
        public static string BuildAggregateExceptionMessage(this System.AggregateException ex)
        {
            var message = new StringBuilder();

            if (ex.InnerExceptions?.Count > 0)
            {
                ex.InnerExceptions?.ToList().ForEach(e => message.AppendLine(e.Message));
            }
            else if (ex.InnerException != null)
            {
                message.AppendLine(ex.InnerException.Message);
            }
            else
            {
                message.AppendLine(ex.Message);
            }

            return message.ToString();
        }
    }
}

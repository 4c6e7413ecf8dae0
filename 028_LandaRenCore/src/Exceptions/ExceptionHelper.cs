using System;
using System.Text;

namespace LandaRen.Core.Exceptions
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The type, message and stack trace of the exception and of each inner exception in turn,
        /// outermost first.
        /// </summary>
        public static string ExceptionAsText(this Exception ex)
        {
            var text = new StringBuilder();
            var level = 0;
            for (var current = ex; current != null; current = current.InnerException, level++)
            {
                if (level > 0)
                {
                    text.AppendLine("--- Inner exception ---");
                }

                text.AppendLine(current.GetType().FullName + ": " + current.Message);
                if (!string.IsNullOrEmpty(current.StackTrace))
                {
                    text.AppendLine(current.StackTrace);
                }
            }

            return text.ToString().TrimEnd();
        }
    }
}

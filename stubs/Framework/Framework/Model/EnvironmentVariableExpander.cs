// Replacement for the launcher framework's environment variable expander.
using System;
using System.Text.RegularExpressions;

namespace Nokia.CareSuite.Framework.Model
{
    /// <summary>
    /// Expands $(NAME) references with the environment variable NAME.
    /// </summary>
    public static class EnvironmentVariableExpander
    {
        private static readonly Regex Reference = new Regex(@"\$\((?<name>[^)]+)\)");

        /// <summary>
        /// Replaces each $(NAME) with the value of the environment variable NAME (empty when unset).
        /// </summary>
        public static string Expand(string text)
        {
            if (text == null)
            {
                return null;
            }
            return Reference.Replace(text, m => Environment.GetEnvironmentVariable(m.Groups["name"].Value) ?? string.Empty);
        }
    }
}

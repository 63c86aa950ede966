/*
 * Cuts a string at its first pipe and keeps the part before it: "Name|Spec" gives "Name", "a|b|c"
 * gives "a", "|x" gives an empty string, and text without a pipe is returned unchanged.
 */
using System.Collections.Generic;

namespace Posh
{

    public static class TrimAfterPipeExtension
    {
        public static string TrimAfterPipe(this string text)
        {
            if (text == null)
                return null;

            var posPipe = text.IndexOf('|');
            if (posPipe > -1)
                return text.Substring(0, posPipe);

            return text;
        }
        /// <summary>
        /// Evaluated lazily, and null elements pass through as null. A null sequence throws only
        /// once enumeration starts.
        /// </summary>
        public static IEnumerable<string> TrimAfterPipe(this IEnumerable<string> strings)
        {
            foreach (var text in strings)
            {
                var posPipe = text?.IndexOf('|') ?? -1;
                if (posPipe > -1)
                    yield return text?.Substring(0, posPipe);
                else
                    yield return text;
            }
        }
    }
}

/*
 * Rewrites an entity's message into one line per '|Name:' marker, saves it back on the entity and
 * returns the non-empty lines.
 */
using System.Text.RegularExpressions;

namespace Posh.Orders;

internal static class OrderMessageFormatter
{
    public static string[] FormatOrderMessage(IEntity entity)
    {
        string message = CleanMessages(entity.Message);
        entity.Message = message;

        return message.Split("\n", StringSplitOptions.RemoveEmptyEntries);
    }

    private static string CleanMessages(string message)
    {
        // For example 'a|Code: x' becomes 'a\nCode x' once the colon strip below runs.
        string clean = Regex.Replace(message, @"\|([A-Z]\w*?):", "\n$1");
        return clean.Replace(":", string.Empty).Replace("  ", " ");
    }
}

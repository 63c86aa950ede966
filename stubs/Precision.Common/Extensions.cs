// Stand-in for the maker's helper library Precision.Common (not served by any registry):
// only the extension methods that Posh calls, written from their callers.
using Newtonsoft.Json.Linq;

namespace Precision.Common;

public static class Extensions
{
    public static bool IsNullOrEmpty(this string? value) => string.IsNullOrEmpty(value);

    public static bool IsNotNullOrEmpty(this string? value) => !string.IsNullOrEmpty(value);

    public static bool IsNullOrWhiteSpace(this string? value) => string.IsNullOrWhiteSpace(value);

    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? values) => values == null || !values.Any();

    /// <summary>Runs the action on every item at once and returns the items.</summary>
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> values, Action<T> action)
    {
        var items = values.ToArray();
        foreach (var item in items) action(item);
        return items;
    }

    /// <summary>Enumerates the sequence to its end.</summary>
    public static void Consume<T>(this IEnumerable<T> values)
    {
        using var enumerator = values.GetEnumerator();
        while (enumerator.MoveNext()) { }
    }

    public static string StringJoin(this IEnumerable<string> values, string separator) => string.Join(separator, values);

    public static bool None<T>(this IEnumerable<T> values) => !values.Any();

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items) collection.Add(item);
    }

    /// <summary>The messages of the exception and its inner exceptions, a line each.</summary>
    public static string GetErrorMessages(this Exception exception, bool includeStackTrace = true)
    {
        var lines = new List<string>();
        for (var e = exception; e != null; e = e.InnerException)
        {
            lines.Add(e.Message);
        }
        if (includeStackTrace && exception.StackTrace != null) lines.Add(exception.StackTrace);
        return string.Join("\r\n", lines);
    }

    /// <summary>The stack traces of the exception and its inner exceptions, innermost last.</summary>
    public static string ExtractStackTrace(this Exception exception)
    {
        var traces = new List<string>();
        for (var e = exception; e != null; e = e.InnerException)
        {
            if (e.StackTrace != null) traces.Add($"{e.GetType().Name}: {e.Message}\r\n{e.StackTrace}");
        }
        return string.Join("\r\n", traces);
    }

    public static string? GetStringValue(this JObject json, string name) =>
        json.TryGetValue(name, StringComparison.OrdinalIgnoreCase, out var token) && token.Type != JTokenType.Null
            ? token.ToString()
            : null;
}

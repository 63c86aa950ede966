/*
 * Parses the semicolon-separated attribute text into keys with optional values, and writes them
 * back in the same form.
 */
namespace Posh.Data;

/// <summary>
/// A fast-turn row's attributes, stored as "key=value;key" (e.g. "ExcSpecCalc;IR=A*0.6,B*0.4").
/// </summary>
public class Attributes : Dictionary<string, string?>
{
    public Attributes() { }

    public Attributes(string? text)
    {
        foreach (var pair in (text ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var parts = pair.Split('=', 2);
            // The split is limited to two parts, so any later '=' stays in the value; a key
            // without '=' maps to null, and a repeated key keeps its last value.
            this[parts[0]] = parts.Length > 1 ? parts[1] : null;
        }
    }

    public string? GetValue(string key) => TryGetValue(key, out var value) ? value : null;

    public override string ToString() => string.Join(";", this.Select(x => x.Value is null ? x.Key : $"{x.Key}={x.Value}"));
}

/*
 * Lookup helpers that return the type's default, or null, for a missing key instead of throwing.
 * The JToken overloads convert the stored token with Value<T>. The PopValue overloads also remove
 * the entry when it is found, so the dictionary can be consumed key by key.
 */
using Newtonsoft.Json.Linq;

namespace Posh;

public static class DictionaryExtensions {
  public static T? GetValueOrNull<T>(this Dictionary<string, JToken> jsonObject, string key) {
    if (jsonObject.TryGetValue(key, out var token) && token is not null)
      return token.Value<T>();
    return default;
  }
  public static T? PopValue<T>(this Dictionary<string, JToken> jsonObject, string key) {
    if (jsonObject.TryGetValue(key, out var token) && token is not null) {
      // The entry is removed before conversion, so it stays removed even if Value<T> throws.
      jsonObject.Remove(key);
      return token.Value<T>();
    }
    return default;
  }
  public static T? PopValue<T>(this Dictionary<string, T> jsonObject, string key) {
    if (jsonObject.TryGetValue(key, out var value)) {
      jsonObject.Remove(key);
      return value ?? default;
    }
    return default;
  }

  /// <summary>
  /// The class constraint is what lets a missing key come back as a plain null.
  /// </summary>
  public static TValue? GetEntryOrNull<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TValue : class {
    if (dictionary.TryGetValue(key, out var value)) {
      return value;
    }
    return null;
  }

  /// <summary>
  /// Covers any IDictionary of strings, not only Dictionary, with null meaning absent.
  /// </summary>
  public static string? GetValueOrNull(this IDictionary<string, string> dictionary, string key) {
    if (dictionary.TryGetValue(key, out var foundValue)) {
      return foundValue;
    } else {
      return null;
    }
  }

}

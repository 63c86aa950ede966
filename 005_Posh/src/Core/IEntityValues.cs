/*
 * Declares an entity's values: Fields and Options string dictionaries, the reference ids, update
 * times, and a GetValue lookup by key.
 */
using System;
using System.Collections.Generic;

namespace Posh.Core
{
    public interface IEntityValues
    {
        string GarlavexOrderRefId { get; set; }
        Dictionary<string, string> Fields { get; set; }
        bool IsARetail { get; }
        Dictionary<string, string> Options { get; set; }
        string TmpGarlavexOrderRefId { get; set; }
        DateTime UpdatedOn { get; set; }
        DateTime? UpdatedTs { get; set; }

        string GetValue(string key);
    }
}

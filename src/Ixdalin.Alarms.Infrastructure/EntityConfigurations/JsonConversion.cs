using System.Collections.Generic;
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Ixdalin.Alarms.Infrastructure.EntityConfigurations
{
    /// <summary>
    /// Stores a string dictionary as a JSON text column.
    /// </summary>
    public static class JsonConversion
    {
        /// <summary>
        /// Serializes with default options, so a dictionary holding key a with value 1 is stored as
        /// {"a":"1"}; reading it back yields a Dictionary.
        /// </summary>
        public static readonly ValueConverter<IReadOnlyDictionary<string, string>, string> DictionaryConverter =
            new ValueConverter<IReadOnlyDictionary<string, string>, string>(
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null),
                v => JsonSerializer.Deserialize<Dictionary<string, string>>(v, (JsonSerializerOptions)null));

        /// <summary>
        /// Two values count as equal when their JSON texts are equal, and the hash comes from the
        /// same text. The snapshot is a new Dictionary holding the same pairs, so changes made in
        /// place to the tracked dictionary are detected as modifications.
        /// </summary>
        public static readonly ValueComparer<IReadOnlyDictionary<string, string>> DictionaryComparer =
            new ValueComparer<IReadOnlyDictionary<string, string>>(
                (a, b) => JsonSerializer.Serialize(a, (JsonSerializerOptions)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions)null),
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null).GetHashCode(),
                v => new Dictionary<string, string>(v));
    }
}

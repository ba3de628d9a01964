/*
 * Reads one property value from an AcsEvent by key. It returns null instead of throwing when the
 * event, the key or the property map is missing, or when the key is not present.
 */
using Ixdalin.Ace.Contracts;

namespace Ixdalin.Alarms.Api.Extensions
{
    public static class AcsEventExtensions
    {
        public static string GetPropertyValue(this AcsEvent acsEvent, string key)
        {
            if (acsEvent == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            if (acsEvent.Properties == null)
            {
                return null;
            }

            if (!acsEvent.Properties.ContainsKey(key))
            {
                return null;
            }

            // A stored null value also comes back as null, so a null result does not show whether
            // the key was absent.
            return acsEvent.Properties[key];
        }
    }
}

/*
 * Holds one constant string used as a preferences key.
 */
namespace Cyrivia.Services
{
    internal static class PreferenceKeys
    {
        public const string DevicesKey = "fanDevicesKey";
    }
}

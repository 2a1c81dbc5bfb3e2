/*
 * Stores typed values in Xamarin.Essentials Preferences by turning each one into JSON text under a
 * string key and parsing it back on read. Writing refuses null. Reading returns the caller's
 * default when the key is absent, and for reference types also when the stored text is blank.
 * Clear, Contains and Remove pass straight to Preferences.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Cyrivia.Services.Infrastructure.Impl
{
    /// <summary>
    /// Settings service which utilties Xamarin.Essential's <see cref="Xamarin.Essentials.Preferences"/>
    /// </summary>
    internal class SettingsService : ISettingsService
    {
        public void AddOrUpdateValue<T>(string key, T value)
        {
            // Null is rejected with ArgumentNullException, so a key can only be emptied through
            // Remove.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Both branches store the value's JSON text, so a string is saved with its quotes and
            // an int such as 5 as "5".
            if (value.GetType().GetTypeInfo().IsClass)
            {
                Preferences.Set(key, JsonConvert.SerializeObject(value));
            }
            else
            {
                Preferences.Set(key, JsonConvert.SerializeObject(value));
            }
        }

        public void Clear()
        {
            Xamarin.Essentials.Preferences.Clear();
        }

        public bool Contains(string key)
        {
            return Xamarin.Essentials.Preferences.ContainsKey(key);
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            // Class types read a missing key as null and return the default on blank text; value
            // types check Contains first and deserialize whatever text is present.
            if (typeof(T).GetTypeInfo().IsClass)
            {
                var json = Xamarin.Essentials.Preferences.Get(key, null);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }

                return defaultValue;
            }

            return Contains(key) ? JsonConvert.DeserializeObject<T>(Preferences.Get(key, null)) : defaultValue;
        }

        public void Remove(string key)
        {
            Xamarin.Essentials.Preferences.Remove(key);
        }
    }
}

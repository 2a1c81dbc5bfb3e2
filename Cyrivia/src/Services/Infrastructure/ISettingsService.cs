/*
 * Declares internal typed key-value settings storage with add-or-update, lookup with a default,
 * removal and clearing.
 */
namespace Cyrivia.Services.Infrastructure
{
    internal interface ISettingsService
    {
        void AddOrUpdateValue<T>(string key, T value);
        void Clear();
        bool Contains(string key);
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));
        void Remove(string key);
    }
}

/*
 * Holds one AppSettings object in memory for the whole app, loads it once when the service is
 * built and writes it back when Save is called. The constructor reads the JSON stored under a
 * fixed key through the settings service. When nothing is stored there, it falls back to a fresh
 * AppSettings with Version 1. Save writes CurrentAppSettings back under the same key.
 */
namespace Cyrivia.Services.Infrastructure.Impl
{
    /// <summary>
    /// Service which manages app settings
    /// </summary>
    internal class AppSettingsService : IAppSettingsService
    {
        private static readonly string SettingsKey = "AppSettings";

        private readonly ISettingsService _settingsService;

        public AppSettings CurrentAppSettings { get; set; }

        public AppSettingsService(ISettingsService settingService)
        {
            _settingsService = settingService;
            CurrentAppSettings = LoadOrCreate();
        }

        public void Save()
        {
            SaveToStorage(CurrentAppSettings);
        }

        private AppSettings LoadOrCreate()
        {
            var settings = LoadFromStorage();
            return settings != null ? settings : new AppSettings();
        }

        private AppSettings LoadFromStorage()
        {
            return _settingsService.GetValueOrDefault<AppSettings>(SettingsKey);
        }

        private void SaveToStorage(AppSettings appSettings)
        {
            _settingsService.AddOrUpdateValue(SettingsKey, CurrentAppSettings);
        }
    }
}

/*
 * Stores the chosen language in app settings and applies it as the default culture and UI culture
 * for new threads. Initialize applies the stored language at startup, and SetLanguage stores,
 * saves and then applies a new one. Subclasses turn a culture name into a CultureInfo and may
 * widen the supported set, which is built once on first use and then reused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cyrivia.Services.Infrastructure.Impl
{
    public abstract class LocalizationBase : ILocalization
    {
        private readonly IAppSettingsService _appSettingsService;

        private readonly Lazy<IEnumerable<CultureInfo>> _appCultures;

        protected LocalizationBase(IAppSettingsService appSettingsService)
        {
            _appSettingsService = appSettingsService;
            // The supported cultures are built on the first GetCultures call and cached, so an
            // override of GetAvailableCultures runs at most once per instance.
            _appCultures = new Lazy<IEnumerable<CultureInfo>>(
                () => GetAvailableCultures()
            );
        }

        /// <summary>
        /// Reads the default that SetLocale sets; until Initialize or SetLanguage has run, that
        /// default can be null and this read then throws.
        /// </summary>
        public string CurrentLanguageCode => CultureInfo.DefaultThreadCurrentCulture.TwoLetterISOLanguageName;

        public IEnumerable<Language> GetAllSupportedLanguages()
        {
            // Each native name gets an upper-case first letter and the list is sorted by it; for
            // example "español" becomes "Español".
            return GetCultures()
                .Select(c => new Language(UppercaseFirst(c.NativeName), c.TwoLetterISOLanguageName))
                .OrderBy(l => l.DisplayName)
                .ToList();
        }

        public IEnumerable<CultureInfo> GetCultures()
        {
            return _appCultures.Value;
        }

        public void Initialize()
        {
            SetLocale(_appSettingsService.CurrentAppSettings.Language);
        }

        /// <summary>
        /// Set language after it has been changed in settings.
        /// </summary>
        /// <param name="culture"></param>
        public void SetLanguage(string culture)
        {
            // The setting is saved before the culture is applied, so the stored choice changes
            // even if GetCurrentCultureInfo then throws.
            _appSettingsService.CurrentAppSettings.Language = culture;
            _appSettingsService.Save();
            SetLocale(culture);
        }

        protected abstract CultureInfo GetCurrentCultureInfo(string cultureName);

        protected virtual IEnumerable<CultureInfo> GetAvailableCultures()
        {
            return new List<CultureInfo> { new CultureInfo("en") };
        }

        protected void SetLocale(string cultureName)
        {
            var culture = GetCurrentCultureInfo(cultureName);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        private static string UppercaseFirst(string s)
        {
            // Null or empty input gives an empty string; otherwise only the first character is
            // upper-cased, using current-culture rules.
            return string.IsNullOrEmpty(s) ? string.Empty : char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}

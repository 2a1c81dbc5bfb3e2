/*
 * Declares language handling: initialization, the current language code, switching by culture
 * string, and listing cultures and supported languages.
 */
using System.Collections.Generic;
using System.Globalization;
using Cyrivia.Models;

namespace Cyrivia.Services.Infrastructure
{
    public interface ILocalization
    {
        void Initialize();
        string CurrentLanguageCode { get; }
        void SetLanguage(string culture);
        IEnumerable<CultureInfo> GetCultures();
        IEnumerable<Language> GetAllSupportedLanguages();
    }
}

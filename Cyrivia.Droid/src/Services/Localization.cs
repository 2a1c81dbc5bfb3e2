/*
 * Chooses the culture for LocalizationBase: the given name, else the device's current UI culture
 * name, else "en". A name the runtime rejects also falls back to "en".
 */
using System.Globalization;
using Cyrivia.Services.Infrastructure;
using Cyrivia.Services.Infrastructure.Impl;

namespace Cyrivia.Droid.Services
{
    class Localization : LocalizationBase
    {
        public Localization(IAppSettingsService appSettingsService) : base(appSettingsService)
        {
        }

        protected override CultureInfo GetCurrentCultureInfo(string cultureName)
        {
            var name = string.IsNullOrEmpty(cultureName) ? CultureInfo.CurrentUICulture.Name : cultureName;
            try
            {
                // The invariant culture's name is empty, so it too becomes "en" here.
                return new CultureInfo(string.IsNullOrEmpty(name) ? "en" : name);
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo("en");
            }
        }
    }
}

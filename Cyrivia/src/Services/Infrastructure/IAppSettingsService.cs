/*
 * Exposes a read-write current AppSettings object and a parameterless Save operation.
 */
using Cyrivia.Models;
using Newtonsoft.Json;

namespace Cyrivia.Services.Infrastructure
{
    public interface IAppSettingsService
    {
        AppSettings CurrentAppSettings { get; set; }
        void Save();
    }
}

namespace Cyrivia.Services.Infrastructure
{
    /// <summary>
    /// Represents the app's settings
    /// </summary>
    public class AppSettings
    {
        public int Version { get; set; }

        public string Language { get; set; }

        public AppSettings()
        {
            // A freshly created settings object starts at version 1.
            Version = 1;
        }
    }
}

namespace Cyrivia.Services
{
    internal static class FanDimSpeedService
    {
        public const string DevicesKey = "fanDevicesKey";
    }
}

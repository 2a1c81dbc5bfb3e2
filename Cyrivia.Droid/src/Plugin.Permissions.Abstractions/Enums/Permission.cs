namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Values are explicit so they stay fixed if members are reordered; anything storing or passing
    /// these as numbers depends on them. Unknown is 0, so a default Permission reads as Unknown.
    /// </summary>
    public enum Permission
    {
        /// <summary>Unknown permission</summary>
        Unknown = 0,
        /// <summary>Calendar permission</summary>
        Calendar = 1,
        /// <summary>Camera permission</summary>
        Camera = 2,
        /// <summary>Contacts permission</summary>
        Contacts = 3,
        /// <summary>Location permission</summary>
        Location = 4,
        /// <summary>Microphone permission</summary>
        Microphone = 5,
        /// <summary>Phone permission</summary>
        Phone = 6,
        /// <summary>Photo Library permission</summary>
        Photos = 7,
        /// <summary>Reminders permission</summary>
        Reminders = 8,
        /// <summary>Sensors permission</summary>
        Sensors = 9,
        /// <summary>SMS permission</summary>
        Sms = 10,
        /// <summary>Storage permission</summary>
        Storage = 11,
        /// <summary>Speech permission</summary>
        Speech = 12,
        /// <summary>Location Always permission</summary>
        LocationAlways = 13,
        /// <summary>Location WhenInUse permission</summary>
        LocationWhenInUse = 14,
        /// <summary>Media Library</summary>
        MediaLibrary = 15,
    }
}

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Denied is 0, so a default PermissionStatus reads as Denied, not Unknown.
    /// </summary>
    public enum PermissionStatus
    {
        /// <summary>Permission denied by user</summary>
        Denied = 0,
        /// <summary>This permission is not available on this device</summary>
        Disabled = 1,
        /// <summary>Permission granted by user</summary>
        Granted = 2,
        /// <summary>Permission restricted</summary>
        Restricted = 3,
        /// <summary>Permission unknown</summary>
        Unknown = 4
    }
}

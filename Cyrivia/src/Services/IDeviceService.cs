/*
 * Device service contract; Vibrate takes an optional length, and null is allowed.
 */
using System;

namespace Cyrivia.Services
{
    public interface IDeviceService
    {
        void Vibrate(TimeSpan? duration = null);
    }
}

/*
 * Declares the fan-device service contract: a read-only device list, lookup by id, and
 * asynchronous operations that each return a bool result. Nearly every operation names its target
 * by a string device id; firmware verification takes the FanDevice object itself. Scanning,
 * application pause and resume, and watch-extension notification are synchronous, and IsScanning
 * exposes the scan state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyrivia.Models;

namespace Cyrivia.Services
{
    public interface IFanService
    {
        IReadOnlyList<FanDevice> Devices { get; }

        FanDevice GetDevice(string deviceId);
        
        Task<bool> SetDeviceName(string deviceId, string name);

        Task<bool> SetPowerState(string deviceId, OnOff newState);

        Task<bool> SetOscillationState(string deviceId, OnOff newState, bool setToMiddle);

        Task<bool> SetOscillationSpeed(string deviceId, OscillationSpeed value);

        Task<bool> SetSpeed(string deviceId, FanDeviceSpeed speed);

        Task<bool> SetOrUpdateAutomaticMode(string deviceId, AutomaticMode mode);

        /// <summary>
        /// Clearing takes a DeviceMode, while setting or updating takes an AutomaticMode.
        /// </summary>
        Task<bool> ClearAutomaticMode(string deviceId, DeviceMode mode);

        Task<bool> VerifyUpdateFirmware(FanDevice device);

        void ApplicationPause();

        void ApplicationResume();

        Task<bool> PairDevice(string deviceId);

        Task<bool> ForgetDevice(string deviceId);

        Task<bool> RemoveSensors(string deviceId);

        Task<bool> CalibrateSensors(string deviceId);

        Task<bool> SetSensor(string deviceId, int sensorIndex, TemperatureSensor selectedTemperatureSensor);
        
        Task<bool> SetTargetDelta(string deviceId, int targetDelta);
        
        Task<bool> SetTempUnit(string deviceId, TempMode newUnit);

        void StartScan();

        void StopScan();

        bool IsScanning { get; }

        void NotifyWatchExtension(string deviceId);
    }
}

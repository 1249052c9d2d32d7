// Plain stand-in for the phone's device information, network information and accelerometer
// (Microsoft.Phone.Info, Microsoft.Phone.Net.NetworkInformation, Microsoft.Devices.Sensors), written for this project.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        static readonly byte[] DeviceUniqueId = { 0x3a, 0x51, 0x07, 0xc2, 0x9e, 0x14, 0x68, 0xd0, 0x2b, 0x77, 0x41, 0xee, 0x05, 0x93, 0xb8, 0x6c, 0x1f, 0xa4, 0x30, 0x5d };

        /// <summary>"DeviceUniqueId" gives a fixed 20-byte id; other names are unknown.</summary>
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = propertyName == "DeviceUniqueId" ? DeviceUniqueId.Clone() : null;
            return propertyValue != null;
        }

        public static object GetValue(string propertyName)
            => TryGetValue(propertyName, out var value) ? value : throw new ArgumentOutOfRangeException(nameof(propertyName));
    }

    public static class DeviceStatus
    {
        /// <summary>In bytes.</summary>
        public static long DeviceTotalMemory => WindowsPhone.Phone.TotalMemory;
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        /// <summary>Follows the host command `network on|off`.</summary>
        public static bool IsNetworkAvailable => WindowsPhone.Phone.NetworkAvailable;
    }
}

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        /// <summary>In units of gravity; at rest the phone lies flat (Z = -1).</summary>
        public Vector3 Acceleration { get; internal set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }

    /// <summary>
    /// Readings come only from the host: Accelerometer.Shake gives every started accelerometer two readings
    /// that each rise X by 1.0, then one back at rest, on the UI thread.
    /// </summary>
    public sealed class Accelerometer
    {
        static readonly Vector3 Rest = new Vector3(0, 0, -1);
        static readonly List<Accelerometer> Started = new List<Accelerometer>();

        public static bool IsSupported => true;
        public TimeSpan TimeBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);
        public AccelerometerReading CurrentValue { get; private set; } = new AccelerometerReading { Acceleration = Rest };
        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start()
        {
            lock (Started) { if (!Started.Contains(this)) Started.Add(this); }
        }

        public void Stop()
        {
            lock (Started) { Started.Remove(this); }
        }

        /// <summary>Host: the user shakes the phone.</summary>
        public static void Shake()
        {
            WindowsPhone.Phone.Print("sensor", "shake");
            Accelerometer[] sensors;
            lock (Started) { sensors = Started.ToArray(); }
            foreach (var sensor in sensors)
                foreach (var acceleration in new[] { Rest + Vector3.UnitX, Rest + 2 * Vector3.UnitX, Rest })
                {
                    Action report = () => sensor.Report(acceleration);
                    Deployment.Current.Dispatcher.BeginInvoke(report);
                }
        }

        void Report(Vector3 acceleration)
        {
            lock (Started) { if (!Started.Contains(this)) return; }
            CurrentValue = new AccelerometerReading { Acceleration = acceleration };
            CurrentValueChanged?.Invoke(this, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = CurrentValue });
        }

        internal static void StopAll()
        {
            lock (Started) { Started.Clear(); }
        }
    }
}

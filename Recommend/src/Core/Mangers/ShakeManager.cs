/*
 * Watches the phone accelerometer for sudden rises in X or Z acceleration. Readings arrive every
 * half second. A rise of more than 0.5 against the previous reading counts as one jolt on that
 * axis, and every second jolt on an axis resets its counter and writes a debug line.
 */
using System;
using System.Diagnostics;
using Microsoft.Devices.Sensors;

namespace Recommend.Core.Mangers
{
    public class ShakeManager
    {
        double X;
        double Z;
        /// <summary>
        /// Static, so creating another ShakeManager stops and replaces the sensor, and Stop on any
        /// instance stops the latest one.
        /// </summary>
        static Accelerometer accelerometer;
        int Xtimes;
        int Ztimes;

        public ShakeManager()
        {
            if (accelerometer != null)
            {
                accelerometer.Stop();
            }
            accelerometer = new Accelerometer();
            accelerometer.TimeBetweenUpdates = TimeSpan.FromSeconds(0.5);
            DetectShake();
        }

        public void DetectShake()
        {
            X = accelerometer.CurrentValue.Acceleration.X;
            Z = accelerometer.CurrentValue.Acceleration.Z;
            // X is checked first, so a reading that jumps on both axes counts only for X, and only
            // increases count, not drops. Example: X going from 0.1 to 0.7 makes Xtimes 1; a later
            // such jump makes it 2, which resets it to 0.
            accelerometer.CurrentValueChanged += (s, e) =>
            {
                if (e.SensorReading.Acceleration.X - X > 0.5)
                {
                    Xtimes++;
                    if (Xtimes > 1)
                    {
                        Xtimes = 0;
                        Debug.WriteLine("X upadte");
                    }
                }
                else if (e.SensorReading.Acceleration.Z - Z > 0.5)
                {
                    Ztimes++;
                    if (Ztimes > 1)
                    {
                        Ztimes = 0;
                        Debug.WriteLine("Z update");
                    }
                }
                X = accelerometer.CurrentValue.Acceleration.X;
                Z = accelerometer.CurrentValue.Acceleration.Z;
            };
            accelerometer.Start();
        }

        public void Stop()
        {
            accelerometer.Stop();
        }
    }
}

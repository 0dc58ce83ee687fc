// Stand-in for the phone's Microsoft.Devices and Microsoft.Devices.Sensors: the vibration motor
// (recorded on the phone's screen log) and the accelerometer and compass, which deliver fixed
// plausible readings on their update interval from a timer thread, as the sensors do.
using System;
using System.Threading;
using System.Windows;
using Microsoft.Xna.Framework;

namespace Microsoft.Devices
{
    public sealed class VibrateController
    {
        static readonly VibrateController device = new VibrateController();

        VibrateController()
        {
        }

        public static VibrateController Default
        {
            get { return device; }
        }

        public void Start(TimeSpan duration)
        {
            PhoneScreen.Show("vibrate: " + duration.TotalMilliseconds + " ms");
        }

        /// <summary>
        /// Does nothing in this stub, unlike the phone, where Stop ends a vibration that Start
        /// began before its duration runs out.
        /// </summary>
        public void Stop()
        {
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public enum SensorState
    {
        Ready,
        Initializing,
        Disabled
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public abstract class SensorBase<TSensorReading> : IDisposable
    {
        Timer timer;

        public event EventHandler<SensorReadingEventArgs<TSensorReading>> CurrentValueChanged;

        public TimeSpan TimeBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);

        public SensorState State { get; private set; } = SensorState.Disabled;

        internal abstract TSensorReading Read();

        public void Start()
        {
            lock (this)
            {
                if (timer != null) return;
                State = SensorState.Ready;
                long ms = Math.Max(1, (long)TimeBetweenUpdates.TotalMilliseconds);
                timer = new Timer(_ =>
                {
                    EventHandler<SensorReadingEventArgs<TSensorReading>> handler = CurrentValueChanged;
                    if (State == SensorState.Ready && handler != null)
                        handler(this, new SensorReadingEventArgs<TSensorReading> { SensorReading = Read() });
                }, null, ms, ms);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                State = SensorState.Disabled;
                if (timer != null) timer.Dispose();
                timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; internal set; }
    }

    /// <summary>The phone lies still, face up: gravity only, along -Z.</summary>
    public sealed class Accelerometer : SensorBase<AccelerometerReading>
    {
        public static bool IsSupported
        {
            get { return true; }
        }

        internal override AccelerometerReading Read()
        {
            return new AccelerometerReading { Acceleration = new Vector3(0f, 0f, -1f) };
        }
    }

    public struct CompassReading
    {
        public double TrueHeading { get; internal set; }
    }

    /// <summary>The phone turns slowly clockwise: one degree per reading.</summary>
    public sealed class Compass : SensorBase<CompassReading>
    {
        int heading;

        public static bool IsSupported
        {
            // Always true in this stub, unlike the phone, where it is false on handsets without a
            // compass.
            get { return true; }
        }

        internal override CompassReading Read()
        {
            return new CompassReading { TrueHeading = Interlocked.Increment(ref heading) % 360 };
        }
    }
}

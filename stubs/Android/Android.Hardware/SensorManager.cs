// Stand-in for Android.Hardware.SensorManager, Sensor, ISensorEventListener and SensorEvent (Mono.Android). The device's
// one sensor is the orientation sensor (its compass), there once the host gives a heading (SetHeading, `heading DEGREES`
// on the Device); each reading (azimuth, pitch 0, roll 0) reaches the registered listeners through the UI queue.
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Hardware
{
    public enum SensorType
    {
        Orientation = 3,
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3,
    }

    public enum SensorStatus
    {
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }

    public partial interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public sealed partial class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type) { Type = type; }

        public SensorType Type { get; }
    }

    public partial class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(Sensor sensor, IList<float> values)
        {
            Sensor = sensor;
            Values = values;
        }

        public Sensor Sensor { get; }
        public IList<float> Values { get; }
    }

    public partial class SensorManager : Java.Lang.Object
    {
        private static readonly object Gate = new object();
        private static readonly List<ISensorEventListener> Listeners = new List<ISensorEventListener>();
        private static readonly Sensor Compass = new Sensor(SensorType.Orientation);
        private static float? heading;

        public SensorManager() { }

        // Host: the compass reads this heading (degrees from north); null (a new device) has no compass and no listeners.
        public static void SetHeading(float? degrees)
        {
            ISensorEventListener[] listeners;
            lock (Gate)
            {
                heading = degrees;
                if (degrees == null)
                {
                    Listeners.Clear();
                }
                listeners = Listeners.ToArray();
            }
            foreach (var listener in listeners)
            {
                Deliver(listener, degrees.Value);
            }
        }

        public virtual Sensor GetDefaultSensor(SensorType type)
        {
            lock (Gate)
            {
                return type == SensorType.Orientation && heading != null ? Compass : null;
            }
        }

        /// <summary>
        /// The sampling period is ignored. A listener gets one reading on registering and one on
        /// each SetHeading, not a stream at that rate as on Android, and OnAccuracyChanged is never
        /// called.
        /// </summary>
        public virtual bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriodUs)
        {
            float? reading;
            lock (Gate)
            {
                if (sensor != Compass || heading == null)
                {
                    return false;
                }
                if (!Listeners.Contains(listener))
                {
                    Listeners.Add(listener);
                }
                reading = heading;
            }
            Deliver(listener, reading.Value);
            return true;
        }

        public virtual void UnregisterListener(ISensorEventListener listener)
        {
            lock (Gate)
            {
                Listeners.Remove(listener);
            }
        }

        private static void Deliver(ISensorEventListener listener, float azimuth)
        {
            var e = new SensorEvent(Compass, new[] { azimuth, 0f, 0f });
            UiQueue.Post(() =>
            {
                bool registered;
                lock (Gate)
                {
                    registered = Listeners.Contains(listener);
                }
                if (registered)
                {
                    listener.OnSensorChanged(e);
                }
            });
        }
    }
}

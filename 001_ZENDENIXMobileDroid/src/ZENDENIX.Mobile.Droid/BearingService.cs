using System;
using Android.App;
using Android.Content;
using Android.Hardware;

namespace ZENDENIX.Mobile.Droid
{
    /// <summary>
    /// The device's heading from its orientation sensor: each reading's azimuth (from magnetic north), plus the
    /// Declination, is announced through BearingChanged. Connect is false where the device has no such sensor.
    /// </summary>
    public class BearingService : Java.Lang.Object, IBearingService, ISensorEventListener
    {
        private SensorManager sensorManager;

        public event EventHandler<float> BearingChanged;

        public float Declination { get; set; }

        public bool Connect()
        {
            sensorManager = (SensorManager)Application.Context.GetSystemService(Context.SensorService);
            var sensor = sensorManager.GetDefaultSensor(SensorType.Orientation);
            // False when the device has no orientation sensor or registration fails. No readings
            // arrive in either case.
            return sensor != null && sensorManager.RegisterListener(this, sensor, SensorDelay.Ui);
        }

        public void Disconnect()
        {
            // Does nothing if Connect was never called.
            sensorManager?.UnregisterListener(this);
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            // Adding 360 keeps the sum positive before the modulo. An azimuth of 350 with
            // declination 15 gives 725 % 360 = 5. An azimuth of 2 with declination -5 gives 357.
            BearingChanged?.Invoke(this, (e.Values[0] + Declination + 360) % 360);
        }
    }
}

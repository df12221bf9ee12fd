/*
 * A dialog for picking a weekday and an hour in 12-hour form with am/pm, which writes the choice
 * back into the shared travel-time bundle. The constructor fills in a missing day or hour from the
 * current time, builds the view and sets the picker ranges. Show loads the pickers from the bundle
 * and wires the buttons. OK converts back to a 24-hour value, raises Selected and dismisses.
 */
using System;
using Android.Widget;
using Android.Views;
using ZENDENIX.Mobile.Droid.Activities;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class MapActionsTravelTimeDayTimeDialog : DialogBase
    {
        NumberPicker dayPicker;
        NumberPicker hourPicker;
        NumberPicker ampmPicker;

        public View contentView { get; private set; }

        private MapActionsTravelTimeFragmentBundle data { get; set; }

        public event EventHandler<EventArgs> Selected;

        public MapActionsTravelTimeDayTimeDialog(Android.Content.Context context, MapActionsTravelTimeFragmentBundle data) : base(context, new DialogLifetimeListener(), Resource.Style.CustomDialogTheme)
        {
            this.data = data;

            // If either value is missing, both are reset to now, so a stored day without an hour
            // is replaced. The DayOfWeek cast gives Sunday as 0, matching picker index 0.
            if(!data.DayOfWeek.HasValue || !data.HourOfDay.HasValue)
            {
                data.DayOfWeek = (int)DateTime.Now.DayOfWeek;
                data.HourOfDay = DateTime.Now.Hour;
            }

            LayoutInflater inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService("layout_inflater");
            contentView = inflater.Inflate(Resource.Layout.MapActionsTravelTimeDayTime, null);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(contentView);

            dayPicker = contentView.FindViewById<NumberPicker>(Resource.Id.dayPicker);
            dayPicker.MinValue = 0;
            dayPicker.MaxValue = 6;
            dayPicker.SetDisplayedValues(new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" });

            hourPicker = contentView.FindViewById<NumberPicker>(Resource.Id.hourPicker);
            hourPicker.MinValue = 1;
            hourPicker.MaxValue = 12;

            ampmPicker = contentView.FindViewById<NumberPicker>(Resource.Id.ampmPicker);
            ampmPicker.MinValue = 0;
            ampmPicker.MaxValue = 1;
            ampmPicker.SetDisplayedValues(new string[] { "am", "pm" });
        }

        public override void Show()
        {
            var btnOk = contentView.FindViewById<Button>(Resource.Id.btnOk);
            var btnCancel = contentView.FindViewById<Button>(Resource.Id.btnCancel);

            btnOk.Click += (sender, e) =>
            {
                data.DayOfWeek = dayPicker.Value;
                // Converts to 24-hour time. For example, 12 am gives 12%12+0 = 0, 12 pm gives 0+12
                // = 12, and 3 pm gives 3+12 = 15.
                data.HourOfDay = hourPicker.Value % 12 + (ampmPicker.Value == 1 ? 12 : 0);

                OnSelected(sender, e);

                Dismiss();
            };

            btnCancel.Click += (sender, e) =>
            {
                Dismiss();
            };

            dayPicker.Value = data.DayOfWeek.Value;
            // Reverses the conversion for display. For example, hour 0 shows as 12 am and hour 15
            // shows as 3 pm.
            hourPicker.Value = data.HourOfDay.Value % 12 == 0 ? 12 : data.HourOfDay.Value % 12;
            ampmPicker.Value = data.HourOfDay.Value < 12 ? 0 : 1;

            base.Show();
        }

        /// <summary>
        /// Copies the event to a local before invoking it, so an unsubscription in between cannot
        /// cause a null call. Returns whether any subscriber was notified.
        /// </summary>
        protected bool OnSelected(object sender, EventArgs e)
        {
            var handler = Selected;
            if (handler != null)
            {
                handler.Invoke(sender, e);
                return true;
            }

            return false;
        }
    }
}

/*
 * Shows an Android date picker dialog opened at a given date, which reports the chosen date to the
 * supplied listener.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace ZENDENIX.Mobile.Droid.Fragments
{
    public class DatePickerDialogFragment : DialogFragment
    {
        #region Fields

        private readonly Context context;
        private readonly Android.App.DatePickerDialog.IOnDateSetListener listener;

        private DateTime date;
        #endregion

        public DatePickerDialogFragment()
        {
        }

        public DatePickerDialogFragment(Context context, DateTime date, Android.App.DatePickerDialog.IOnDateSetListener listener)
        {
            this.context = context;
            this.date = date;
            this.listener = listener;
            
            // Keeps this instance across configuration changes, so the stored context, date and
            // listener survive them.
            RetainInstance = true;
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // Android months run 0 to 11, so March (Month 3) is passed as 2; the hosting Activity
            // is preferred over the stored context.
            return new DatePickerDialog(Activity ?? context, listener, date.Year, date.Month - 1, date.Day);
        }
    }
}

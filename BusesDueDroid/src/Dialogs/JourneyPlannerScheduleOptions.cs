/*
 * Lets the user pick when a planned journey runs: leaving now, departing at a time, or arriving by
 * a time. Each choice writes Departing and Time on the shared journey planner view model and
 * rewrites the text of the planner's schedule button. Departing is set before the time picker
 * opens, because OnTimeSet reads it to choose the label. Cancelling the time picker closes this
 * dialog as well.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;
using System;
using Java.Util;
using static Android.App.TimePickerDialog;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace BusesDue.Droid.Dialogs
{
    public class JourneyPlannerScheduleOptions : DialogFragment, IDialogInterfaceOnClickListener, IOnTimeSetListener, IDialogInterfaceOnCancelListener
    {
        readonly JourneyPlannerPageVm _vm = ViewModelLocator.JourneyPlannerPageVm;
        private Button _scheduleOptionsButton;

        private Button _leavingNowButton;
        private Button _departingButton;
        private Button _arrivingButton;

        /// <summary>
        /// For the system, which re-creates the dialog with no arguments when the activity is
        /// recreated; the dialog then finds the planner's button itself.
        /// </summary>
        public JourneyPlannerScheduleOptions()
        {
        }

        /// <summary>
        /// Takes the planner's schedule button so its text can show the chosen option.
        /// </summary>
        public JourneyPlannerScheduleOptions(Button btnScheduleOptions)
        {
            _scheduleOptionsButton = btnScheduleOptions;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            // When the system creates the dialog, no button is passed in, so the button is found
            // in the activity's layout by id.
            _scheduleOptionsButton ??= Activity.FindViewById<Button>(Resource.Id.scheduleOptionsButton);

            var inflatedView = Activity.LayoutInflater.Inflate(Resource.Layout.journeyplanner_scheduleoptions, null);

            _leavingNowButton = inflatedView.FindViewById<Button>(Resource.Id.leaving_now);
            _departingButton = inflatedView.FindViewById<Button>(Resource.Id.departing);
            _arrivingButton = inflatedView.FindViewById<Button>(Resource.Id.arriving);

            _leavingNowButton.Click += _btnLeavingNow_Click;
            _departingButton.Click += _btnDeparting_Click;
            _arrivingButton.Click += _btnArriving_Click;


            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(inflatedView);

            return builder.Create();
        }

        /// <summary>
        /// Sets Departing to false. The picker opens at the current hour and minute in 24-hour
        /// form, with this dialog as its cancel listener.
        /// </summary>
        private void _btnArriving_Click(object sender, EventArgs e)
        {
            _vm.Departing = false;

            var c = Calendar.Instance;
            int hour = c.Get(CalendarField.HourOfDay);
            int minute = c.Get(CalendarField.Minute);

            var dialog = new TimePickerDialog(Activity, this, hour, minute, true);
            dialog.SetOnCancelListener(this);
            dialog.Show();
        }

        private void _btnDeparting_Click(object sender, EventArgs e)
        {
            _vm.Departing = true;
            
            var c = Calendar.Instance; 
            int hour = c.Get(CalendarField.HourOfDay);
            int minute = c.Get(CalendarField.Minute);

            var dialog = new TimePickerDialog(Activity, this, hour, minute, true);
            dialog.SetOnCancelListener(this);
            dialog.Show();
        }

        private void _btnLeavingNow_Click(object sender, EventArgs e)
        {
            _vm.Departing = true;

            // Gives the time of day as the time since midnight; at 14:05:30 this is a TimeSpan of
            // 14:05:30.
            _vm.Time = DateTime.Now - DateTime.Now.Date;
            
            _scheduleOptionsButton.Text = "Leaving now";

            Dismiss();
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
        }

        /// <summary>
        /// The hour is shown unpadded and the minute with two digits. For example, 9 and 5 give
        /// "Departing at 9:05", or "Arriving by 9:05" when Departing is false.
        /// </summary>
        public void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute)
        {
            _vm.Time = new TimeSpan(hourOfDay, minute, 0);
            
            if (_vm.Departing)
            {
                _scheduleOptionsButton.Text = $"Departing at {hourOfDay}:{minute:00}";
            }
            else
            {
                _scheduleOptionsButton.Text = $"Arriving by {hourOfDay}:{minute:00}";
            }

            Dismiss();
        }

        /// <summary>
        /// Also serves as the time picker's cancel listener, so backing out of the picker dismisses
        /// the options dialog too.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            Dismiss();
        }
    }
}

/*
 * Binds arrival view models to ListView rows by position, filling each row's route, destination
 * and due text and setting its opacity from the highlight flag.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    /// <summary>
    /// Arrivals at a stop: route, destination and due text. Rows not highlighted are dimmed, so
    /// the highlighted routes stand out.
    /// </summary>
    public class TimesListViewAdapter : BaseAdapter<BusArrivalVm>
    {
        private readonly Activity _activity;
        private readonly List<BusArrivalVm> _items;

        public TimesListViewAdapter(Activity activity, List<BusArrivalVm> items)
        {
            _activity = activity;
            _items = items;
        }

        public override BusArrivalVm this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _items[position];
            // A recycled row is reused, and all its fields and its alpha are set again, so a
            // dimmed row never carries its dimming over to a highlighted item.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.TimesListViewRow, parent, false);

            view.FindViewById<TextView>(Resource.Id.txtRoute).Text = item.Route?.ToUpper();
            view.FindViewById<TextView>(Resource.Id.txtDestination).Text = item.To;
            view.FindViewById<TextView>(Resource.Id.txtDue).Text = item.DueText;
            // Opacity is full for a highlighted item and 40 percent otherwise.
            view.Alpha = item.Highlight ? 1f : 0.4f;

            return view;
        }
    }
}

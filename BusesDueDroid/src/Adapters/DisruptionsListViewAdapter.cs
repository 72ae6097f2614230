/*
 * Binds a list of disruption view models to ListView rows, one row per item by position; item ids
 * are just positions.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    /// <summary>
    /// Disruptions at a stop: the route and its message.
    /// </summary>
    public class DisruptionsListViewAdapter : BaseAdapter<BusDisruptionVm>
    {
        private readonly Activity _activity;
        private readonly List<BusDisruptionVm> _items;

        public DisruptionsListViewAdapter(Activity activity, List<BusDisruptionVm> items)
        {
            _activity = activity;
            _items = items;
        }

        public override BusDisruptionVm this[int position] => _items[position];

        public override int Count => _items.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _items[position];
            // A recycled row is reused, and every field is overwritten below so no text from its
            // previous item remains; otherwise a new row is inflated without attaching it to the
            // parent.
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.DisruptionsListViewRow, parent, false);

            // ToUpper is skipped for a null route.
            view.FindViewById<TextView>(Resource.Id.txtRoute).Text = item.Route?.ToUpper();
            view.FindViewById<TextView>(Resource.Id.txtMessage).Text = item.DisruptionMessage;

            return view;
        }
    }
}

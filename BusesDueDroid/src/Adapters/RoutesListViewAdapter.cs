using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    /// <summary>
    /// The routes calling at a stop. Tapping one loads that route through the view model and shows
    /// the progress bar until the route selection fragment hides it.
    /// </summary>
    public class RoutesListViewAdapter : BaseAdapter<string>
    {
        private readonly Activity _activity;
        private readonly List<string> _routes;
        private readonly BusesDueAtStopPageVm _vm;
        private readonly ProgressBar _progressBar;

        public RoutesListViewAdapter(Activity activity, List<string> routes, BusesDueAtStopPageVm vm, ProgressBar progressBar)
        {
            _activity = activity;
            _routes = routes;
            _vm = vm;
            _progressBar = progressBar;
        }

        public override string this[int position] => _routes[position];

        public override int Count => _routes.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var route = _routes[position];
            // A new row each time, so its click handler belongs to this route only.
            var view = _activity.LayoutInflater.Inflate(Resource.Layout.RoutesListViewRow, parent, false);

            view.FindViewById<TextView>(Resource.Id.txtRoute).Text = route.ToUpper();
            view.Click += (sender, e) =>
            {
                _progressBar.Visibility = ViewStates.Visible;
                _vm.LoadBusRoute(route);
            };

            return view;
        }
    }
}

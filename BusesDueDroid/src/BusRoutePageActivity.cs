/*
 * Shows a bus route's stops. OnCreate loads them into the route page view model from the static
 * SelectedBusRoute, which the caller must set before starting this activity, and uses the view
 * model's status message as the title. The stops go into a RecyclerView through a private adapter
 * subclass that colours the current stop's row.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using BusesDue.Droid.Adapters;
using BusesDue.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace BusesDue.Droid
{
    /// <summary>
    /// The stops of BusRoutePageVm.SelectedBusRoute in route order, the current stop marked; a
    /// tapped stop opens its stop page.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BusRoutePageActivity : BaseActivity
    {
        readonly BusRoutePageVm _vm = ViewModel.ViewModelLocator.BusRoutePageVm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_bus_route);
            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Loaded first so the title and lists below read this route's data.
            _vm.LoadBusStops(BusRoutePageVm.SelectedBusRoute);
            SupportActionBar.Title = _vm.StatusMessage;

            // LoadBusStops moves the current stop to the end of the list; Index keeps the route's order.
            var adapter = new RouteStopsAdapter(this, _vm.BusStopVmList.OrderBy(x => x.Index).Cast<IBusStop>().ToList(), _vm.CurrentBusStop);
            // The tapped stop's NaptanId goes into the intent extra that the stop page is opened
            // for.
            adapter.OnItemClick += stop => StartActivity(new Intent(this, typeof(BusStopPageActivity)).PutExtra("NaptanId", stop.NaptanId));
            var list = FindViewById<RecyclerView>(Resource.Id.list_busstops);
            list.SetLayoutManager(new LinearLayoutManager(this));
            list.SetAdapter(adapter);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up closes this page and returns to whatever started it.
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private class RouteStopsAdapter : BusStopRecyclerViewAdapter
        {
            private readonly IBusStop _currentBusStop;

            public RouteStopsAdapter(Context context, List<IBusStop> items, IBusStop currentBusStop) : base(context, items)
            {
                _currentBusStop = currentBusStop;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
            {
                base.OnBindViewHolder(viewHolder, position);
                // Equals decides the match, so the current stop must compare equal to its entry in
                // the list.
                if (_items[position].Equals(_currentBusStop))
                    viewHolder.ItemView.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.colorPrimary)));
            }
        }
    }
}

/*
 * Shows a journey planner page with from and to fields, buttons and a map, all backed by one
 * shared view model taken from ViewModelLocator. OnCreateView builds the view, loads the view
 * model and requests the map asynchronously. OnResume copies the chosen places into the text
 * fields and redraws the map if it is already ready; OnMapReady draws it when the map arrives
 * after that. Tapping a field or a map marker records the direction in the view model and opens
 * the point selector activity. Click handlers are attached in OnResume and removed in OnPause, so
 * each resume adds exactly one of each.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using BusesDue.Droid.Common;
using BusesDue.Droid.Dialogs;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;
using Google.Android.Material.Navigation;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.UI;
using BusesDue.DataModel;

namespace BusesDue.Droid.Fragments
{
    public class JourneyPlannerPageFragment : Fragment, View.IOnClickListener, IOnMapReadyCallback
    {
        #region fields

        private ListView _recentJourneysList;
        private EditText _fromEditText;
        private EditText _toEditText;
        private ImageButton _swapDirectionsImageButton;
        private Button _scheduleOptionsButton;
        private Button _travelOptionsButton;
        private Button _btnPlanJourney;
        private SupportMapFragment _journeyMapFragment;
        private GoogleMap _journeyMap;
        /// <summary>
        /// Makes the "Start" and "End" bitmaps for the markers; it is created in OnCreateView
        /// before SetUpMap, so it exists before any marker is drawn.
        /// </summary>
        private IconGenerator _iconFactory;
        /// <summary>
        /// These references are replaced on every PlotFromTo that has a place, and _map_MarkerClick
        /// compares their Ids to tell which end was tapped.
        /// </summary>
        private Marker _fromMarker;
        private Marker _toMarker;
        /// <summary>
        /// The same view model instance is shared with the other planner activities, so changes
        /// made there show up when OnResume re-reads From and To.
        /// </summary>
        private readonly JourneyPlannerPageVm _vm = ViewModelLocator.JourneyPlannerPageVm;

        #endregion fields

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with no parent, and the returned view is what the fragment
            // uses; the base result is not.
            var view = inflater.Inflate(Resource.Layout.JourneyPlannerPageFragment, null);
            // The progress bar belongs to the host activity, not this layout, so it is hidden here
            // in case an earlier page left it showing.
            var progress = Activity.FindViewById<ProgressBar>(Resource.Id.progress);
            progress.Visibility = ViewStates.Gone;

            _fromEditText = view.FindViewById<EditText>(Resource.Id.fromEditText);
            _toEditText = view.FindViewById<EditText>(Resource.Id.toEditText);
            _swapDirectionsImageButton = view.FindViewById<ImageButton>(Resource.Id.swapDirectionImageButton);
            _scheduleOptionsButton = view.FindViewById<Button>(Resource.Id.scheduleOptionsButton);
            _travelOptionsButton = view.FindViewById<Button>(Resource.Id.travelOptionsButton);
            _btnPlanJourney = view.FindViewById<Button>(Resource.Id.btnPlanJourney);
            _recentJourneysList = view.FindViewById<ListView>(Resource.Id.recentJourneyList);

            _fromEditText.SetOnClickListener(this);
            _toEditText.SetOnClickListener(this);

            _travelOptionsButton.Enabled = false;

            _vm.Load();
            // Every time the view is created, each mode in the loaded list ends up checked,
            // whatever it was before.
            foreach (ModeOfTransportVm mot in _vm.ModeOfTransportList)
            {
                mot.IsChecked = true;
            }

            _travelOptionsButton.Enabled = true;

            _iconFactory = new IconGenerator(Context);

            SetUpMap();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.CheckInternetIsConnected();

            var navigationView = Activity.FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.SetCheckedItem(Resource.Id.nav_planjourney);

            // Subscribing here and unsubscribing in OnPause keeps exactly one handler per event;
            // subscribing in OnCreateView as well would fire each click twice.
            _scheduleOptionsButton.Click += _btnScheduleOptions_Click;
            _travelOptionsButton.Click += _btnTravelOptions_Click;
            _btnPlanJourney.Click += _btnPlanJourney_Click;
            _swapDirectionsImageButton.Click += _btnSwapDirections_Click;
            _recentJourneysList.ItemClick += _listViewRecentJourneys_ItemClick;

            // Re-read on every resume so places picked in the point selector activity appear when
            // the user returns.
            _fromEditText.Text = _vm.From.Description;
            _toEditText.Text = _vm.To.Description;

            // The map may not be ready yet on the first resume; in that case OnMapReady draws the
            // points instead.
            if (_journeyMap != null)
            {
                PlotFromTo();
            }

            // The plan button appears only when both places have a description, shown after 200 ms
            // on the UI thread; Activity?. skips it if the fragment was detached in the meantime.
            if (!string.IsNullOrEmpty(_vm.From.Description) && !string.IsNullOrEmpty(_vm.To.Description))
                Task.Delay(200).ContinueWith(t => Activity?.RunOnUiThread(() => _btnPlanJourney.Show()));
            else
                _btnPlanJourney.Hide();
        }

        public override void OnPause()
        {
            base.OnPause();

            _scheduleOptionsButton.Click -= _btnScheduleOptions_Click;
            _travelOptionsButton.Click -= _btnTravelOptions_Click;
            _btnPlanJourney.Click -= _btnPlanJourney_Click;
            _swapDirectionsImageButton.Click -= _btnSwapDirections_Click;
            _recentJourneysList.ItemClick -= _listViewRecentJourneys_ItemClick;
        }

        /// <summary>
        /// Returns a fragment with an empty argument bundle.
        /// </summary>
        public static JourneyPlannerPageFragment NewInstance()
        {
            return new JourneyPlannerPageFragment { Arguments = new Bundle() };
        }

        /// <summary>
        /// Swaps the places in the view model, then refreshes both text fields and the map from it,
        /// so the screen always mirrors _vm.
        /// </summary>
        private void _btnSwapDirections_Click(object sender, System.EventArgs e)
        {
            _vm.ChangeDirections();

            _fromEditText.Text = _vm.From.Description;
            _toEditText.Text = _vm.To.Description;

            if (_journeyMap != null)
            {
                PlotFromTo();
            }
        }

        private void SetUpMap()
        {
            // The map fragment is nested in this fragment's layout, so it is found through
            // ChildFragmentManager; OnMapReady is called back when the map is ready.
            _journeyMapFragment = ChildFragmentManager.FindFragmentById(Resource.Id.journeyMapFragment) as SupportMapFragment;
            _journeyMapFragment.GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _journeyMap = googleMap;

            // The blue location dot is enabled only if fine location permission is already
            // granted; nothing here asks for it.
            if (ContextCompat.CheckSelfPermission(Activity, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted)
            {
                _journeyMap.MyLocationEnabled = true;
            }
            _journeyMap.SetIndoorEnabled(false);

            _journeyMap.UiSettings.MapToolbarEnabled = false;
            _journeyMap.UiSettings.MyLocationButtonEnabled = false;

            _journeyMap.MarkerClick += _map_MarkerClick;

            PlotFromTo();
        }

        /// <summary>
        /// Both checks run, but a marker matches at most one of the two stored markers; a marker
        /// with neither Id does nothing. The selector is told through the "Type" extra that it was
        /// opened from the map.
        /// </summary>
        private void _map_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            if (e.Marker.Id == _fromMarker?.Id)
            {
                _vm.SelectingPlaceDirection = EnumDirection.From;
                var intent = new Intent(Activity, typeof(JourneyPlannerPointSelectorPageActivity));
                intent.PutExtra("Type", "MapMarker");
                StartActivity(intent);
            }
            if (e.Marker.Id == _toMarker?.Id)
            {
                _vm.SelectingPlaceDirection = EnumDirection.To;
                var intent = new Intent(Activity, typeof(JourneyPlannerPointSelectorPageActivity));
                intent.PutExtra("Type", "MapMarker");
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Redraws both places from scratch: Clear removes old markers and lines, then each place
        /// with an Id gets a marker and a vertex of a dotted geodesic line from start to end.
        /// </summary>
        private void PlotFromTo()
        {
            _journeyMap.Clear();

            LatLngBounds.Builder builder = new LatLngBounds.Builder();

            // At least one place has an Id here, so at least one point goes into builder, which
            // Build needs, since an empty bounds builder throws.
            if (_vm.From.Id != null || _vm.To.Id != null)
            {
                PolylineOptions polylineOptions = new PolylineOptions();
                polylineOptions.Geodesic(true);

                List<PatternItem> pattern = new List<PatternItem>();
                pattern.Add(new Dot());
                pattern.Add(new Gap(20));
                polylineOptions.InvokePattern(pattern);
                polylineOptions.InvokeJointType(JointType.Round);
                polylineOptions.InvokeStartCap(new RoundCap());
                polylineOptions.InvokeEndCap(new RoundCap());

                // From is added before To, so the line runs from start to end; with only one place
                // the line has a single vertex and draws nothing visible.
                _fromMarker = PlotPoint(builder, _vm.From, "Start", polylineOptions);
                _toMarker = PlotPoint(builder, _vm.To, "End", polylineOptions);

                var polyline = _journeyMap.AddPolyline(polylineOptions);

                // 48 density-independent pixels turned into pixels; on a screen with density 2.0
                // the margin is 96 px.
                int margin = (int)(48 * Context.Resources.DisplayMetrics.Density);

                // Posted to the map's view, so the camera moves once the map has been laid out: bounds
                // with padding need the map's size.
                _journeyMapFragment.View.Post(() =>
                {
                    // With one place the bounds shrink to a point, so the zoom to 16 sets a usable
                    // street level; with both places the bounds are fitted again, overriding that
                    // zoom so both markers stay in view.
                    _journeyMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), margin));
                    _journeyMap.MoveCamera(CameraUpdateFactory.ZoomTo(16));
                    if (_vm.From.Id != null && _vm.To.Id != null)
                    {
                        _journeyMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), margin));
                    }
                });

                // The recent journeys list is hidden while any place is plotted and shown only
                // when neither place has an Id.
                _recentJourneysList.Visibility = ViewStates.Invisible;
            }
            else
                _recentJourneysList.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Returns null and adds nothing when the place has no Id; otherwise adds the point to the
        /// bounds, a red labelled marker to the map and a vertex to the line.
        /// </summary>
        private Marker PlotPoint(LatLngBounds.Builder builder, Place place, string name, PolylineOptions polylineOptions)
        {
            if (place.Id is null)
                return null;

            var lat = place.Lat;
            var lon = place.Lon;
            builder.Include(new LatLng(lat, lon));

            _iconFactory.SetStyle(IconGenerator.StyleRed);
            var bitmap = _iconFactory.MakeIcon(name);

            // The anchor comes from the icon generator so the tip of the bubble, not its centre,
            // sits on the coordinate.
            var markerOptions = new MarkerOptions()
                .SetPosition(new LatLng(lat, lon))
                .Anchor(_iconFactory.AnchorU, _iconFactory.AnchorV)
                .SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));

            var marker = _journeyMap.AddMarker(markerOptions);

            polylineOptions.Add(new LatLng(lat, lon));

            return marker;
        }

        private void _btnScheduleOptions_Click(object sender, System.EventArgs e)
        {
            // The dialog receives the schedule button itself rather than a value.
            var dialog = new JourneyPlannerScheduleOptions(_scheduleOptionsButton);
            dialog.Show(FragmentManager, nameof(JourneyPlannerScheduleOptions));
        }

        private void _btnTravelOptions_Click(object sender, System.EventArgs e)
        {
            // Not cancelable, so the dialog can only be closed from its own controls.
            var dialog = new JourneyPlannerTravelOptions
            {
                Cancelable = false
            };
            dialog.Show(FragmentManager, nameof(JourneyPlannerTravelOptions));
        }

        /// <summary>
        /// The network check runs first, so IsValid is not awaited when offline; if either fails, a
        /// non-blank StatusMessage from the view model is shown as a short toast.
        /// </summary>
        private async void _btnPlanJourney_Click(object sender, System.EventArgs e)
        {
            var hasNetwork = Activity.CheckInternetIsConnected();

            if (hasNetwork && await _vm.IsValid())
            {
                var intent = new Intent(Activity, typeof(JourneyPlannerRoutesPageActivity));
                StartActivity(intent);
                return;
            }

            if (!string.IsNullOrWhiteSpace(_vm.StatusMessage))
                _vm.StatusMessage.ShowTop(ToastLength.Short);
        }

        /// <summary>
        /// Taps on the two text fields open the point selector for that end; the direction is
        /// stored in the view model and also passed as the "Direction" extra.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == _fromEditText.Id)
            {
                _vm.SelectingPlaceDirection = EnumDirection.From;
                var intent = new Intent(Activity, typeof(JourneyPlannerPointSelectorPageActivity));
                intent.PutExtra("Direction", "From");
                StartActivity(intent);
            }

            if (v.Id == _toEditText.Id)
            {
                _vm.SelectingPlaceDirection = EnumDirection.To;
                var intent = new Intent(Activity, typeof(JourneyPlannerPointSelectorPageActivity));
                intent.PutExtra("Direction", "To");
                StartActivity(intent);
            }
        }

        private void _listViewRecentJourneys_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }

        private void _vm_OnFavouritesListUpdatedComplete(List<BusStopVm> favouriteList)
        {
            if (Activity == null)
                return;

            Activity.RunOnUiThread(() => { });
        }
    }
}

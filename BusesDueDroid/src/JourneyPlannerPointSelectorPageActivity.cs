/*
 * Runs the point picker over the shared JourneyPlannerPageVm through two search adapters, one for
 * stops and one for addresses, both built on that view model. OnCreate finds the views and makes
 * stop search the active one. OnResume wires clicks, typing and result taps, and OnPause unwires
 * the same set. The radio buttons swap the active adapter, typing and the search button search
 * through it, and tapping a result or the location button stores the point in the view model and
 * closes the page.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;

namespace BusesDue.Droid
{
    /// <summary>
    /// Picks the journey planner's From or To point (the page view model's SelectingPlaceDirection):
    /// the device's location, or a stop or address found by a search. The planner page reads the
    /// chosen point back from the shared view model when it resumes.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class JourneyPlannerPointSelectorPageActivity : BaseActivity
    {
        private readonly JourneyPlannerPageVm _vm = ViewModelLocator.JourneyPlannerPageVm;
        /// <summary>
        /// Both adapters live as long as the page; _adapter points at whichever search type is
        /// chosen, and all searches and result picks go through it.
        /// </summary>
        private JourneyPlannerVmAdapterBase _stopAdapter;
        private JourneyPlannerVmAdapterBase _addressAdapter;
        private JourneyPlannerVmAdapterBase _adapter;

        private Button _myLocationButton;
        private RadioButton _stopSearchRadioButton;
        private RadioButton _addressSearchRadioButton;
        private EditText _searchEditText;
        private Button _searchButton;
        private TextView _statusText;
        private ListView _searchResultList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.JourneyPlannerPointSelectorPage);

            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // "From" or "To"; a map marker's tap names no direction, so the view model's is shown.
            SupportActionBar.Title = Intent.GetStringExtra("Direction") ?? _vm.SelectingPlaceDirection.ToString();

            _myLocationButton = FindViewById<Button>(Resource.Id.btnMyLocation);
            _stopSearchRadioButton = FindViewById<RadioButton>(Resource.Id.radioStopSearch);
            _addressSearchRadioButton = FindViewById<RadioButton>(Resource.Id.radioAddressSearch);
            _searchEditText = FindViewById<EditText>(Resource.Id.searchEditText);
            _searchButton = FindViewById<Button>(Resource.Id.btnSearch);
            _statusText = FindViewById<TextView>(Resource.Id.txtStatus);
            _searchResultList = FindViewById<ListView>(Resource.Id.searchResultList);

            _stopAdapter = new JourneyPlannerStopAdapterVm(_vm);
            _addressAdapter = new JourneyPlannerAddressAdapterVm(_vm);
            // Stop search is the default until the address radio button is tapped.
            _adapter = _stopAdapter;
            _searchEditText.Hint = _adapter.QueryHint;
        }

        protected override void OnResume()
        {
            base.OnResume();

            _myLocationButton.Click += _myLocationButton_Click;
            _stopSearchRadioButton.Click += _searchTypeRadioButton_Click;
            _addressSearchRadioButton.Click += _searchTypeRadioButton_Click;
            _searchEditText.TextChanged += _searchEditText_TextChanged;
            _searchButton.Click += _searchButton_Click;
            _searchResultList.ItemClick += _searchResultList_ItemClick;
            // Each adapter relays every search of the page view model, so one of them is enough.
            _stopAdapter.OnSearchComplete = ShowSearchResults;
        }

        protected override void OnPause()
        {
            base.OnPause();

            _myLocationButton.Click -= _myLocationButton_Click;
            _stopSearchRadioButton.Click -= _searchTypeRadioButton_Click;
            _addressSearchRadioButton.Click -= _searchTypeRadioButton_Click;
            _searchEditText.TextChanged -= _searchEditText_TextChanged;
            _searchButton.Click -= _searchButton_Click;
            _searchResultList.ItemClick -= _searchResultList_ItemClick;
            // Cleared so that a search finishing while paused does not update the views of a page
            // in the background.
            _stopAdapter.OnSearchComplete = null;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Up finishes the page and still lets the base class handle the item.
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();

            return base.OnOptionsItemSelected(item);
        }

        private void _myLocationButton_Click(object sender, EventArgs e)
        {
            // SetLocation puts the device's location in as the point, after which the page closes.
            _vm.SetLocation();
            Finish();
        }

        private void _searchTypeRadioButton_Click(object sender, EventArgs e)
        {
            // Any click not from the address button selects stop search.
            _adapter = sender == _addressSearchRadioButton ? _addressAdapter : _stopAdapter;
            _searchEditText.Hint = _adapter.QueryHint;
            // Clearing the text clears the chosen search's old results.
            _searchEditText.Text = "";
            ShowSearchResults();
        }

        /// <summary>
        /// Searches through the active adapter with the second argument false on each keystroke,
        /// and with true from the button.
        /// </summary>
        private void _searchEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e) => _adapter.Search(_searchEditText.Text, false);

        private void _searchButton_Click(object sender, EventArgs e) => _adapter.Search(_searchEditText.Text, true);

        private void _searchResultList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position indexes the active adapter's results, which ShowSearchResults put into
            // the list in the same order; the page then closes with the point set in the view
            // model.
            _adapter.SetResult(_adapter.SearchResultList[e.Position]);
            Finish();
        }

        private void ShowSearchResults()
        {
            // Run on the UI thread because this is also the search-complete callback; the status
            // message and the rows are both refreshed from the active adapter.
            RunOnUiThread(() =>
            {
                _statusText.Text = _vm.StatusMessage;
                _searchResultList.Adapter = new ArrayAdapter<string>(this, Resource.Layout.RoutesListViewRow, _adapter.SearchResultList.Select(r => r.Text).ToList());
            });
        }
    }
}

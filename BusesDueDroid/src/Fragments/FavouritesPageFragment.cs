/*
 * Shows the favourite stops held by FavouritesPageVm. OnResume subscribes to its list-updated
 * event and asks it to load. Each update rebuilds the RecyclerView adapter, keeps the list for
 * long-tap lookups and sets the edit button's label. Long-tap handlers are put on rows as they
 * attach to the window, and OnPause removes the handlers added in OnResume.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;
using BusesDue.Droid.Adapters;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Fragments
{
    /// <summary>
    /// The saved stops: a tap opens the stop, a long tap deletes it after a confirmation, and the edit button switches
    /// to renaming and moving (saved when editing ends).
    /// </summary>
    public class FavouritesPageFragment : Fragment
    {
        readonly FavouritesPageVm _vm = ViewModel.ViewModelLocator.FavouritesPageVm;

        RecyclerView _favouritesList;
        Button _editButton;
        /// <summary>
        /// The list last shown, kept so a long-tapped row's adapter position can be turned back
        /// into its stop; empty until the first update.
        /// </summary>
        List<BusStopVm> _favourites = new List<BusStopVm>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View fragment = inflater.Inflate(Resource.Layout.FavouritesPageFragment, null);

            _favouritesList = fragment.FindViewById<RecyclerView>(Resource.Id.list_favourites);
            _favouritesList.SetLayoutManager(new LinearLayoutManager(Activity));
            _editButton = fragment.FindViewById<Button>(Resource.Id.btn_edit_favourites);

            return fragment;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.FindViewById<NavigationView>(Resource.Id.nav_view).SetCheckedItem(Resource.Id.nav_favourites);

            _editButton.Click += _editButton_Click;
            _favouritesList.ChildViewAttachedToWindow += _favouritesList_ChildViewAttachedToWindow;
            _vm.OnFavouritesListUpdatedComplete += _vm_OnFavouritesListUpdatedComplete;

            // Called with null, as the stop page does when no stop is loaded; the subscription
            // above comes first so an update raised by this load reaches the handler.
            _vm.LoadFavourites(null);
        }

        public override void OnPause()
        {
            base.OnPause();

            _editButton.Click -= _editButton_Click;
            _favouritesList.ChildViewAttachedToWindow -= _favouritesList_ChildViewAttachedToWindow;
            _vm.OnFavouritesListUpdatedComplete -= _vm_OnFavouritesListUpdatedComplete;
        }

        private void _editButton_Click(object sender, EventArgs e)
        {
            _vm.ToggleEdit();
        }

        private void _vm_OnFavouritesListUpdatedComplete(List<BusStopVm> favouriteList)
        {
            Activity?.RunOnUiThread(() =>
            {
                _favourites = favouriteList;

                // The edit mode is read when the adapter is built, so a change of mode shows with
                // the next list update.
                var adapter = new FavouritesRecyclerViewAdapter(Activity, favouriteList, _vm.IsInEditMode);
                adapter.OnItemClick += _adapter_OnItemClick;
                adapter.OnMoveItemUp += stop => _vm.MoveFavouriteBusStopUp(stop.NaptanId);
                adapter.OnMoveItemDown += stop => _vm.MoveFavouriteBusStopDown(stop.NaptanId);
                _favouritesList.SetAdapter(adapter);

                _editButton.Text = _vm.IsInEditMode ? "Done" : "Edit";
            });
        }

        private void _adapter_OnItemClick(IBusStop stop)
        {
            // In edit mode a tap does nothing; rows are then renamed or moved instead.
            if (_vm.IsInEditMode)
                return;

            var intent = new Intent(Activity, typeof(BusStopPageActivity));
            intent.PutExtra("NaptanId", stop.NaptanId);
            StartActivity(intent);
        }

        private void _favouritesList_ChildViewAttachedToWindow(object sender, RecyclerView.ChildViewAttachedToWindowEventArgs e)
        {
            // A recycled row is attached again, so its handler is not added twice.
            e.View.LongClick -= _row_LongClick;
            e.View.LongClick += _row_LongClick;
        }

        private void _row_LongClick(object sender, View.LongClickEventArgs e)
        {
            // The position is -1 for a row that has no adapter position, and the list may have
            // changed since the row was bound, so both ends are checked.
            var position = _favouritesList.GetChildAdapterPosition((View)sender);
            if (position < 0 || position >= _favourites.Count)
                return;

            var stop = _favourites[position];
            // The stop is captured now, so the deletion acts on the row that was long-tapped even
            // if the list changes while the dialog is open.
            Confirm($"Delete {stop.Name} from favourites?", result =>
            {
                if (result == EnumOkCancel.Ok)
                    _vm.DeleteStop(stop.NaptanId);
            });
        }

        /// <summary>
        /// Each button reports its choice to the callback; dismissing the dialog any other way
        /// calls nothing.
        /// </summary>
        private void Confirm(string message, Action<EnumOkCancel> closed)
        {
            new AndroidX.AppCompat.App.AlertDialog.Builder(Activity)
                .SetMessage(message)
                .SetPositiveButton("OK", (s, a) => closed(EnumOkCancel.Ok))
                .SetNegativeButton("Cancel", (s, a) => closed(EnumOkCancel.Cancel))
                .Create()
                .Show();
        }
    }
}

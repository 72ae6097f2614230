/*
 * Shows the journey planner's modes of transport in a list inside a dialog. The list adapter gets
 * the data source, every mode sorted by name and the currently valid modes, all taken from the
 * shared journey planner view model. The OK button only closes the dialog; its click listener does
 * no work.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using BusesDue.Droid.Adapters;
using BusesDue.Droid.ViewModel;
using BusesDue.ViewModel;
using System.Linq;
using Android.Content;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace BusesDue.Droid.Dialogs
{
    public class JourneyPlannerTravelOptions : DialogFragment, IDialogInterfaceOnClickListener
    {
        readonly JourneyPlannerPageVm _vm = ViewModelLocator.JourneyPlannerPageVm;
        private ListView _modeOfTransportListView;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            var inflatedView = Activity.LayoutInflater.Inflate(Resource.Layout.journeyplanner_traveloptions, null);

            _modeOfTransportListView = inflatedView.FindViewById<ListView>(Resource.Id.mode_of_transports);
            
            // Both lists are copied with ToList, so the adapter works on snapshots taken when the
            // dialog is created.
            var adapter = new MOTListViewAdapter(
                activity: this.Activity,
                dataSourceType: _vm.DataSourceProvider, 
                mots: _vm.ModeOfTransportList.OrderBy(x => x.Name).ToList(),
                validMots: _vm.ValidModeOfTransportList.ToList());

            _modeOfTransportListView.Adapter = adapter;

            var builder = new AlertDialog.Builder(Activity)
                .SetTitle("Travel Options")
                .SetPositiveButton("OK", this);
            builder.SetView(inflatedView);

            return builder.Create();
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using BusesDue.Droid.Common;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    /// <summary>
    /// Modes of transport with their icon and a check box bound to IsChecked. Only the modes the
    /// data source can plan with can be switched.
    /// </summary>
    public class MOTListViewAdapter : BaseAdapter<ModeOfTransportVm>
    {
        private readonly Activity _activity;
        private readonly string _dataSourceType;
        private readonly List<ModeOfTransportVm> _mots;
        private readonly List<ModeOfTransportVm> _validMots;

        public MOTListViewAdapter(Activity activity, string dataSourceType, List<ModeOfTransportVm> mots, List<ModeOfTransportVm> validMots)
        {
            _activity = activity;
            _dataSourceType = dataSourceType;
            _mots = mots;
            _validMots = validMots;
        }

        public override ModeOfTransportVm this[int position] => _mots[position];

        public override int Count => _mots.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var mot = _mots[position];
            // A new row each time, so its check box handler belongs to this mode only.
            var view = _activity.LayoutInflater.Inflate(Resource.Layout.MOTListViewRow, parent, false);

            var icon = MotIdToImagePathConverter.Convert(_dataSourceType, mot.Id).Value;
            view.FindViewById<ImageView>(Resource.Id.ivMOTImgId).SetImageDrawable(ContextCompat.GetDrawable(_activity, icon));

            var checkBox = view.FindViewById<CheckBox>(Resource.Id.chkMOT);
            checkBox.Text = mot.Name;
            checkBox.Checked = mot.IsChecked;
            checkBox.Enabled = _validMots.Any(x => x.Id == mot.Id);
            checkBox.CheckedChange += (sender, e) => mot.IsChecked = e.IsChecked;

            return view;
        }
    }
}

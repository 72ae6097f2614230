/*
 * Feeds an ExpandableListView from a list of line statuses. Each group row shows the line's name
 * and its status descriptions joined, in colours picked from the line's id. Expanding a group
 * shows one child row per status, with its description and reason. Ids are positions, so
 * HasStableIds is false.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using BusesDue.Droid.Common;
using BusesDue.Droid.ViewModel;

namespace BusesDue.Droid.Adapters
{
    /// <summary>
    /// A row per line in the line's colours, with its statuses as children.
    /// </summary>
    public class TransportStatusExpandableListAdapter : BaseExpandableListAdapter
    {
        private readonly Activity _activity;
        private readonly List<LineStatusJO> _lineStatuses;

        public TransportStatusExpandableListAdapter(Activity activity, List<LineStatusJO> lineStatuses)
        {
            _activity = activity;
            _lineStatuses = lineStatuses;
        }

        public override int GroupCount => _lineStatuses.Count;

        public override bool HasStableIds => false;

        public override Java.Lang.Object GetGroup(int groupPosition) => _lineStatuses[groupPosition];

        public override long GetGroupId(int groupPosition) => groupPosition;

        /// <summary>
        /// A line without StatusesJO counts as having no children, so no child rows are asked for
        /// it.
        /// </summary>
        public override int GetChildrenCount(int groupPosition) => _lineStatuses[groupPosition].StatusesJO?.Item.Count ?? 0;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition) => _lineStatuses[groupPosition].StatusesJO;

        public override long GetChildId(int groupPosition, int childPosition) => childPosition;

        public override bool IsChildSelectable(int groupPosition, int childPosition) => false;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var lineStatusJO = _lineStatuses[groupPosition];
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.TransportStatusGroupRow, parent, false);

            // The converter maps the line id to colour resource ids, which ContextCompat resolves
            // against the activity into colour values; the one foreground colour is used for both
            // texts.
            var foreground = new Color(ContextCompat.GetColor(_activity, TransportStatusIdToColourConverter.ConvertForeground(lineStatusJO.Item.Id)));
            view.SetBackgroundColor(new Color(ContextCompat.GetColor(_activity, TransportStatusIdToColourConverter.ConvertBackground(lineStatusJO.Item.Id))));

            var nameText = view.FindViewById<TextView>(Resource.Id.txtLineName);
            nameText.Text = lineStatusJO.Item.Name;
            nameText.SetTextColor(foreground);

            var statusText = view.FindViewById<TextView>(Resource.Id.txtLineStatus);
            // A line with two statuses reads, say, "Minor Delays, Part Closure"; with no
            // StatusesJO the text is empty.
            statusText.Text = string.Join(", ", lineStatusJO.StatusesJO?.Item.Select(s => s.Description) ?? Enumerable.Empty<string>());
            statusText.SetTextColor(foreground);

            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // StatusesJO is not checked here, because GetChildrenCount returns zero for a line
            // without it.
            var status = _lineStatuses[groupPosition].StatusesJO.Item[childPosition];
            var view = convertView ?? _activity.LayoutInflater.Inflate(Resource.Layout.TransportStatusChildRow, parent, false);

            view.FindViewById<TextView>(Resource.Id.txtStatusDescription).Text = status.Description;
            view.FindViewById<TextView>(Resource.Id.txtStatusReason).Text = status.Reason;

            return view;
        }
    }
}

/*
 * Looks up the four text views of a stop row once, when the holder is created, so binding only has
 * to set their values. ParentView is the row's root view, which the adapter uses for the click
 * handler and the background.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using BusesDue.Droid.Common;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    //RecyclerView view holder for stop details
    public class BusStopRecyclerViewAdapterViewHolder : RecyclerView.ViewHolder
    {
        public View ParentView { get; set; }

        public TextView txtBusStopName { get; set; }
        public TextView txtBusesCalling { get; set; }
        public TextView txtTowards { get; set; }
        public TextView txtStopLetter { get; set; }

        /// <summary>
        /// FindViewById returns null for an id missing from the inflated layout, so each id must
        /// exist in the row layout.
        /// </summary>
        public BusStopRecyclerViewAdapterViewHolder(View itemView)
            : base(itemView)
        {
            ParentView = itemView;
            this.txtBusStopName = itemView.FindViewById<TextView>(Resource.Id.name);
            this.txtBusesCalling = itemView.FindViewById<TextView>(Resource.Id.buses_calling);
            this.txtTowards = itemView.FindViewById<TextView>(Resource.Id.towards);
            this.txtStopLetter = itemView.FindViewById<TextView>(Resource.Id.stop_letter);
        }
    }
}

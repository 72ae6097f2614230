/*
 * Holds the footer row that closes a journey list. JourneyPartsRecyclerViewAdapter fills its
 * arrival time and destination name views from its footer view model's To stop.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace BusesDue.Droid.Adapters
{
    public class FooterJourneyPartsRecyclerViewAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView ToTimeText { get; private set; }
        public TextView ToNameText { get; private set; }
        /// <summary>
        /// Keeps the whole inflated row view, the same view passed to the base holder.
        /// </summary>
        public View ParentView { get; set; }

        public FooterJourneyPartsRecyclerViewAdapterViewHolder(View itemView) : base(itemView)
        {
            // Locate and cache view references:
            ParentView = itemView;
            ToTimeText = itemView.FindViewById<TextView>(Resource.Id.txtToTime);
            ToNameText = itemView.FindViewById<TextView>(Resource.Id.txtToName);
        }
    }
}

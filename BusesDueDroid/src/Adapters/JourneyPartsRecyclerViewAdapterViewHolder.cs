/*
 * Caches the five views of one journey leg row, finding each by resource id once when the holder
 * is built. JourneyPartsRecyclerViewAdapter can then rebind them on every reuse without searching
 * the layout again.
 */
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

namespace BusesDue.Droid.Adapters
{
    public class JourneyPartsRecyclerViewAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView ModeOfTransportImage { get; private set; }
        public TextView FromTimeText { get; private set; }
        public TextView DurationText { get; private set; }
        /// <summary>
        /// Holds the leg's start stop name, and the adapter may add a bracketed platform name after
        /// it.
        /// </summary>
        public TextView FromNameText { get; private set; }
        public TextView DescriptionText { get; private set; }
        /// <summary>
        /// The whole inflated row view, the same view passed to the base holder.
        /// </summary>
        public View ParentView { get; set; }

        public JourneyPartsRecyclerViewAdapterViewHolder(View itemView) : base(itemView)
        {
            // Locate and cache view references:
            ParentView = itemView;
            ModeOfTransportImage = itemView.FindViewById<ImageView>(Resource.Id.ivMOTImgId);
            FromTimeText = itemView.FindViewById<TextView>(Resource.Id.txtTime);
            DurationText = itemView.FindViewById<TextView>(Resource.Id.txtDuration);
            FromNameText = itemView.FindViewById<TextView>(Resource.Id.txtFrom);
            DescriptionText = itemView.FindViewById<TextView>(Resource.Id.txtDesc);
        }
    }
}

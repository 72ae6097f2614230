/*
 * Adds a favourites row's editing controls to the stop row holder: up and down arrow images and an
 * editable name field. Each is looked up once by resource id when the holder is built.
 */
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;

namespace BusesDue.Droid.Adapters
{
    public class FavouritesRecyclerViewAdapterViewHolder : BusStopRecyclerViewAdapterViewHolder
    {
        public AppCompatImageView ivMoveUp { get; set; }
        public AppCompatImageView ivMoveDown { get; set; }
        /// <summary>
        /// Shown only in edit mode. The adapter writes each change in this field into the bound
        /// stop's CustomName.
        /// </summary>
        public EditText etBusStopName { get; set; }

        public FavouritesRecyclerViewAdapterViewHolder(View itemView) : base(itemView)
        {
            // Locate and cache view references:
            ivMoveUp = itemView.FindViewById<AppCompatImageView>(Resource.Id.ivMoveUp);
            ivMoveDown = itemView.FindViewById<AppCompatImageView>(Resource.Id.ivMoveDown);
            etBusStopName = itemView.FindViewById<EditText>(Resource.Id.etBusStopName);
        }
    }
}

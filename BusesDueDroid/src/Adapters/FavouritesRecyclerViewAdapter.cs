using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;

using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    /// <summary>
    /// Adapter for favourite stops that switches between a read-only name label and an editable
    /// name with reorder arrows, fixed by the edit mode given at construction.
    /// </summary>
    public class FavouritesRecyclerViewAdapter : BusStopRecyclerViewAdapter
    {
        public delegate void MoveItemUp(BusStopVm stop);
        public delegate void MoveItemDown(BusStopVm stop);

        public bool EditMode { get; private set; }

        public event MoveItemUp OnMoveItemUp;
        public event MoveItemDown OnMoveItemDown;

        public FavouritesRecyclerViewAdapter(Context context, List<BusStopVm> items, bool editMode)
            : base(context, items.Cast<IBusStop>().ToList(), !editMode)
        {
            EditMode = editMode;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layout = Resource.Layout.FavouritesRecyclerViewRow;

            var view = LayoutInflater.From(parent.Context).Inflate(layout, parent, false);
            var holder = new FavouritesRecyclerViewAdapterViewHolder(view);

            // One handler each per holder acts on the stop bound to it at the time, so a recycled
            // row renames and moves only its own stop. The name handler writes straight into the
            // view model, so edits land on the stop's CustomName as they are typed. Both arrows
            // pass the stop rather than the position, so listeners find the stop themselves.
            holder.etBusStopName.TextChanged += (sender, e) => ((BusStopVm)_items[holder.AdapterPosition]).CustomName = e.Text.ToString();
            holder.ivMoveUp.Click += (sender, e) => OnMoveItemUp?.Invoke((BusStopVm)_items[holder.AdapterPosition]);
            holder.ivMoveDown.Click += (sender, e) => OnMoveItemDown?.Invoke((BusStopVm)_items[holder.AdapterPosition]);

            return AddItemClick(holder);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            base.OnBindViewHolder(viewHolder, position);
            // The cast holds because the constructor only ever passes BusStopVm items to the base
            // list.
            var item = (BusStopVm)_items[position];
            var vh = viewHolder as FavouritesRecyclerViewAdapterViewHolder;

            if (EditMode)
            {
                vh.ivMoveUp.Visibility = ViewStates.Visible;
                vh.ivMoveDown.Visibility = ViewStates.Visible;
                vh.etBusStopName.Visibility = ViewStates.Visible;
                vh.txtBusStopName.Visibility = ViewStates.Gone;

                vh.etBusStopName.Text = item.CustomName;
            }
            else
            {
                vh.ivMoveUp.Visibility = ViewStates.Gone;
                vh.ivMoveDown.Visibility = ViewStates.Gone;
                vh.etBusStopName.Visibility = ViewStates.Gone;
                vh.txtBusStopName.Visibility = ViewStates.Visible;

                vh.txtBusStopName.Text = item.Name;
            }

            // Style and colour are reapplied after base binding on every bind, so this appearance
            // wins over whatever the base set.
            TextViewCompat.SetTextAppearance(vh.txtBusStopName, Resource.Style.TextAppearance_AppCompat_Title);
            vh.txtBusStopName.SetTextColor(ContextCompat.GetColorStateList(_context, Resource.Color.colorApplicationTextColour));
        }
    }
}

/*
 * Shows a list of bus stops in a RecyclerView and reports taps through the OnItemClick event. Each
 * row is inflated from one layout and wrapped in a view holder, and its click handler is attached
 * at that point. Binding then fills the holder's text views from the IBusStop at that position.
 * The list passed to the constructor is held by reference, so the item count and click lookups
 * follow whatever that list contains when they run.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using BusesDue.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusesDue.Droid.Adapters
{
    public class BusStopRecyclerViewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Raised with the tapped stop; the null-conditional invoke means taps with no subscribers
        /// do nothing.
        /// </summary>
        public event ItemClick OnItemClick;
        public delegate void ItemClick(IBusStop stop);

        private readonly bool _selectableItemBackground;
        protected readonly Context _context;
        protected readonly List<IBusStop> _items;

        public BusStopRecyclerViewAdapter(Context context, List<IBusStop> items, bool selectableItemBackground = true)
        {
            _context = context;
            _items = items;
            _selectableItemBackground = selectableItemBackground;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int layoutId = Resource.Layout.bus_stop_list_child;

            View itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);

            return AddItemClick(new BusStopRecyclerViewAdapterViewHolder(itemView));
        }

        /// <summary>
        /// The handler is added when the holder is created, not on bind, so a recycled row keeps
        /// exactly one handler. The position is read at click time because a holder's position
        /// changes as it is rebound. AdapterPosition is -1 when the row is not bound to an item,
        /// and the range check skips that case and any position past the list's end.
        /// </summary>
        protected RecyclerView.ViewHolder AddItemClick(BusStopRecyclerViewAdapterViewHolder holder)
        {
            holder.ParentView.Click += delegate
            {
                var position = holder.AdapterPosition;
                if (position >= 0 && position < _items.Count)
                    OnItemClick?.Invoke(_items[position]);
            };

            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _items[position];

            var holder = viewHolder as BusStopRecyclerViewAdapterViewHolder;

            holder.txtBusStopName.Text = item.Name;
            holder.txtBusesCalling.Text = item.BusesCalling;

            // Gone rather than Invisible, so rows without a destination take no space for it.
            if (!string.IsNullOrEmpty(item.Towards))
            {
                holder.txtTowards.Text = string.Format(_context.Resources.GetString(Resource.String.TowardsFormatted), item.Towards);
                holder.txtTowards.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.txtTowards.Visibility = ViewStates.Gone;
            }

            // An empty letter clears the recycled view's previous text, so a stop never shows
            // another stop's letter.
            if (!string.IsNullOrEmpty(item.Letter))
            {
                holder.txtStopLetter.Text = item.Letter;
            }
            else
            {
                holder.txtStopLetter.Text = string.Empty;
            }

            // The ripple background is resolved from the current theme on each bind. When it is
            // turned off, the layout's own background is left as it is.
            if (_selectableItemBackground)
            {
                TypedValue typedValue = new TypedValue();
                _context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, typedValue, true);
                holder.ParentView.SetBackgroundResource(typedValue.ResourceId);
            }
        }

        public override int ItemCount => _items.Count;
    }
}

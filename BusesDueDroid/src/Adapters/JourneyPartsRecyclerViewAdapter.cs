/*
 * Shows the legs of a journey as rows and adds one footer row after them for the final arrival.
 * Positions below the number of legs bind a leg row from _items. The position equal to that number
 * is typed as the footer, gets the footer holder and is bound from the separate footer view model.
 * A leg row's icon depends on both the data source provider and the leg's transport mode. Both row
 * kinds put a platform name in brackets after the stop name when one is present.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using BusesDue.Droid.Common;
using BusesDue.ViewModel;

namespace BusesDue.Droid.Adapters
{
    public class JourneyPartsRecyclerViewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type reported for the footer. Leg rows keep the base adapter's default type, which
        /// is 0, so the two kinds never clash.
        /// </summary>
        private const int FooterView = 1;

        private readonly Context _context;
        private readonly string _dataSourceProvider;
        private readonly List<JourneyPartVm> _items;
        private readonly JourneyPartVm _footerVm;

        public JourneyPartsRecyclerViewAdapter(Context context, string dataSourceProvider, List<JourneyPartVm> items, JourneyPartVm footerVm)
        {
            _context = context;
            _items = items;
            _footerVm = footerVm;
            _dataSourceProvider = dataSourceProvider;
        }

        /// <summary>
        /// The type from GetItemViewType picks both the layout and the holder class, and
        /// OnBindViewHolder later tells the rows apart by that holder class.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = null;
            if (viewType == FooterView)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.JourneyPartRecyclerViewFooter, parent, false);
                return new FooterJourneyPartsRecyclerViewAdapterViewHolder(view);
            }
            else
            {
                var layout = Resource.Layout.JourneyPartRecyclerViewRow;
                view = LayoutInflater.From(parent.Context).Inflate(layout, parent, false);
                return new JourneyPartsRecyclerViewAdapterViewHolder(view);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (viewHolder is JourneyPartsRecyclerViewAdapterViewHolder)
            {
                var item = _items[position];
                var vh = viewHolder as JourneyPartsRecyclerViewAdapterViewHolder;

                // A null id clears the image view, so a recycled row does not keep the icon it last
                // held.
                var id = MotIdToImagePathConverter.Convert(_dataSourceProvider, item.MOTType);
                if (id != null)
                {
                    var icon = ContextCompat.GetDrawable(_context, id.Value);
                    vh.ModeOfTransportImage.SetImageDrawable(icon);
                }
                else
                {
                    vh.ModeOfTransportImage.SetImageDrawable(null);
                }

                vh.FromTimeText.Text = item.From.Time;
                vh.DurationText.Text = item.Duration;
                vh.FromNameText.Text = item.From.Name;
                if (!String.IsNullOrEmpty(item.From.PlatformName))
                {
                    // For example, a stop named "Central" with platform "B" shows as "Central
                    // (B)".
                    vh.FromNameText.Text += $" ({item.From.PlatformName})";
                }
                vh.DescriptionText.Text = item.Description;
            }
            else if (viewHolder is FooterJourneyPartsRecyclerViewAdapterViewHolder)
            {
                var vh = viewHolder as FooterJourneyPartsRecyclerViewAdapterViewHolder;
                vh.ToTimeText.Text = _footerVm.To.Time;
                vh.ToNameText.Text = _footerVm.To.Name;
                if (!String.IsNullOrEmpty(_footerVm.To.PlatformName))
                {
                    vh.ToNameText.Text += $" ({_footerVm.To.PlatformName})";
                }
            }
        }

        /// <summary>
        /// Adds one row for the footer: three legs give 4 rows, with the footer at position 3. An
        /// empty list still shows the footer alone, while a null list shows nothing at all.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_items == null)
                {
                    return 0;
                }

                if (_items.Count == 0)
                {
                    return 1;
                }

                return _items.Count + 1;
            }
        }

        public override int GetItemViewType(int position)
        {
            // The footer sits one past the last leg, so with an empty list it takes position 0.
            if (position == _items.Count)
            {
                return FooterView;
            }

            return base.GetItemViewType(position);
        }
    }
}

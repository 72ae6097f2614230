/*
 * Keeps the user's favourite stops in two parallel lists in the same order: _busStops holds the
 * BusStop records stored under the "Favourites" setting key, and FavouritesList holds their
 * bindable BusStopVm wrappers. LoadFavourites replaces both from storage. Adding, moving, deleting
 * and leaving edit mode each change both lists and write _busStops back. Every change except
 * AddToFavourites then raises OnFavouritesListUpdatedComplete with a copy of the wrapper list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BusesDue.DataModel;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.ViewModel;

namespace BusesDue.ViewModel
{
    public class FavouritesPageVm : ViewModelBase
    {
        protected readonly IStorageHelper _storageHelper;

        /// <summary>
        /// Stays empty until LoadFavourites reads the stored list.
        /// </summary>
        private List<BusStop> _busStops = new List<BusStop>();

        private bool _isInEditMode = false;

        private ObservableCollection<BusStopVm> _favouritesList;

        public FavouritesPageVm(IStorageHelper storageHelper, IAnalyticsService analyticsService) : base(analyticsService)
        {
            _storageHelper = storageHelper;
            FavouritesList = new ObservableCollection<BusStopVm>();
        }

        public bool IsInEditMode
        {
            get => _isInEditMode;
            set => SetProperty(ref _isInEditMode, value, () => IsInEditMode);
        }

        public ObservableCollection<BusStopVm> FavouritesList
        {
            get => _favouritesList;
            set => SetProperty(ref _favouritesList, value, () => FavouritesList);
        }
        
        /// <summary>
        /// Receives a snapshot copy, so handlers can hold it without seeing later changes to
        /// FavouritesList.
        /// </summary>
        public delegate void FavouritesListUpdatedComplete(List<BusStopVm> favouriteList);

        public event FavouritesListUpdatedComplete OnFavouritesListUpdatedComplete;

        public void ToggleEdit()
        {
            IsInEditMode = !IsInEditMode;

            // Only leaving edit mode saves: renames typed into the wrappers are copied back to the
            // records, matched by Code.
            if (!IsInEditMode)
            {
                foreach (BusStop bs in _busStops)
                {
                    BusStopVm busStopVm = FavouritesList.FirstOrDefault(x => x.Code == bs.Code);

                    if (busStopVm != null)
                    {
                        // A blank name is stored as null, meaning the record has no custom name.
                        bs.CustomName = !string.IsNullOrWhiteSpace(busStopVm.CustomName) ? busStopVm.CustomName : null;
                    }
                }
                
                _storageHelper.SaveSetting("Favourites", _busStops);
            }
            
            // Raised on both entering and leaving edit mode.
            OnFavouritesListUpdatedComplete?.Invoke(FavouritesList.ToList());
        }

        public void LoadFavourites(BusStop newBusStopToAdd)
        {
            _busStops = _storageHelper.LoadSetting<List<BusStop>>("Favourites");

            // Wraps each record in a new view model; any wrappers already held are discarded.
            FavouritesList = new ObservableCollection<BusStopVm>(_busStops.Select(bs => new BusStopVm(bs, _analyticsService)));

            // A null stop is allowed here; AddToFavourites ignores it.
            AddToFavourites(newBusStopToAdd);

            IsInEditMode = false;
            OnFavouritesListUpdatedComplete?.Invoke(FavouritesList.ToList());
        }

        public void AddToFavourites(BusStop newBusStopToAdd)
        {
            // Stops whose Code is already a favourite are skipped, so a duplicate causes no change
            // and no save.
            if (newBusStopToAdd != null && _busStops.Any(x => x.Code == newBusStopToAdd.Code) == false)
            {
                _busStops.Add(newBusStopToAdd);

                // New favourites go at the end of both lists.
                FavouritesList.Add(new BusStopVm(newBusStopToAdd, _analyticsService));
                
                _storageHelper.SaveSetting("Favourites", _busStops);
            }

        }

        public void MoveFavouriteBusStopDown(string naptanId)
        {
            MoveFavourite(naptanId, EnumMove.Down);
        }

        public void MoveFavouriteBusStopUp(string naptanId)
        {
            MoveFavourite(naptanId, EnumMove.Up);
        }

        /// <summary>
        /// Expects naptanId to match a favourite. The index comes from _busStops and is reused for
        /// FavouritesList, which relies on both lists being in the same order.
        /// </summary>
        private void MoveFavourite(string naptanId, EnumMove direction)
        {
            BusStop busStop = _busStops.FirstOrDefault(b => b.NaptanId == naptanId);
            BusStopVm vm = FavouritesList.FirstOrDefault(b => b.NaptanId == naptanId);

            int position = _busStops.IndexOf(busStop);

            _busStops.Remove(busStop);
            FavouritesList.Remove(vm);

            if (direction == EnumMove.Up)
            {
                // Moving up from the top keeps index 0. Otherwise, for [A, B, C], moving B up
                // takes position 1, removal gives [A, C], and inserting at 0 gives [B, A, C].
                _busStops.Insert(position == 0 ? position : position - 1, busStop);
                FavouritesList.Insert(position == 0 ? position : position - 1, vm);
            }
            else
            {
                // After removal Count is one less, so equality means the stop was last and goes
                // back at the end. For [A, B, C], moving C down gives position 2, Count 2, so it
                // is reinserted at 2. Moving A down inserts at 1, giving [B, A, C].
                _busStops.Insert(_busStops.Count == position ? position : position + 1, busStop);
                FavouritesList.Insert(FavouritesList.Count == position ? position : position + 1, vm);
            }
            
            _storageHelper.SaveSetting("Favourites", _busStops);
            OnFavouritesListUpdatedComplete?.Invoke(FavouritesList.ToList());
        }

        public void DeleteStop(string naptanId)
        {
            BusStop busStop = _busStops.FirstOrDefault(b => b.NaptanId == naptanId);

            Delete(busStop);
        }

        public void DeleteStop(int code)
        {
            BusStop busStop = _busStops.FirstOrDefault(b => b.Code == code);

            Delete(busStop);
        }

        /// <summary>
        /// An unknown stop leaves both lists unchanged but still saves and raises the event.
        /// </summary>
        private void Delete(BusStop busStop)
        {
            if (busStop != null)
            {
                _busStops.Remove(busStop);

                // The wrapper is found by Code even when the stop was looked up by NaptanId.
                BusStopVm bsVm = FavouritesList.FirstOrDefault(x => x.Code == busStop.Code);

                FavouritesList.Remove(bsVm);
            }
            
            _storageHelper.SaveSetting("Favourites", _busStops);
            OnFavouritesListUpdatedComplete?.Invoke(FavouritesList.ToList());
        }
    }
}

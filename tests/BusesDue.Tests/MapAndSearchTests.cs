using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusesDue.DataModel;
using BusesDue.ViewModel;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xunit;

namespace BusesDue.Tests
{
    [Collection("api")]
    public class MapAndSearchTests
    {
        [Fact]
        public async Task NearestStopsLoadAroundTheDeviceOnceItHasAFix()
        {
            var p = new AppParts();
            p.Storage.SaveSetting("NumberOfStopsPerMap", 4);
            var vm = new BusStopsPageVm(p.Service, p.Storage, p.Analytics, p.Alerts);
            var loaded = new Inbox<string>();
            int notFound = 0;
            vm.LoadBusStopsComplete += loaded.Put;
            vm.LocationNotFound += () => notFound++;

            GeolocatorImplementation.DevicePosition = null;
            vm.LoadBusStops();
            Assert.Equal("Could not find your location.", await loaded.Next());
            Assert.Equal(1, notFound);
            Assert.Empty(vm.BusStopVmList);

            // Standing at Ladbroke Grove Station, stop E.
            GeolocatorImplementation.DevicePosition = new Position(51.51712, -0.2102);
            vm.LoadBusStops();
            Assert.Null(await loaded.Next());

            Assert.Equal(new[] { "490009001S", "490009001N" }, vm.BusStopVmList.Take(2).Select(s => s.NaptanId));
            Assert.Equal(4, vm.BusStopVmList.Count);
            Assert.Equal(("LADBROKE GROVE STATION", "52, 452, 23"), (vm.BusStopVmList[0].Name, vm.BusStopVmList[0].BusesCalling));
            Assert.Equal("51.51712,-0.2102", vm.MyLocation);
            Assert.Equal(vm.MyLocation, p.Storage.LoadSetting<string>("MyLastLatLon"));
            Assert.Equal("Click on a bus stop to see arrival times.", vm.StatusMessage);
            Assert.Contains("Loading bus stops...", p.Alerts.Toasts);
        }

        [Fact]
        public async Task StopSearchFindsRoutesCodesAndAddressesWhoseStopsFillTheMap()
        {
            var p = new AppParts();
            p.Storage.SaveSetting("NumberOfStopsPerMap", 3);
            var page = new BusStopsPageVm(p.Service, p.Storage, p.Analytics, p.Alerts);
            var search = page.SearchControlVm;
            var done = new Inbox<bool>();
            var stopsLoaded = new Inbox<string>();
            search.OnSearchComplete += () => done.Put(true);
            page.LoadBusStopsComplete += stopsLoaded.Put;
            page.ToggleSearch();
            Assert.Equal("Search for a bus stop by...", page.StatusMessage);

            search.ChooseSearchType(EnumSearchType.Route);
            Assert.Equal("Search for a bus stop by bus route", search.SearchTypeMessage);
            search.Search("45", false);
            Assert.False(page.IsBusy);
            search.Search("452", false);
            await done.Next();
            Assert.False(page.IsBusy);
            Assert.Equal(new[] { "Route 452 towards Kensal Rise Station", "Route 452 towards Notting Hill Gate Station" }, search.SearchResultList.Select(r => r.Text));
            Assert.Equal(4, ((BusRoute)search.SearchResultList[1].Value).BusStops.Count);
            Assert.Equal("Please select a bus route.", page.StatusMessage);

            search.ChooseSearchType(EnumSearchType.BusStopCode);
            Assert.Empty(search.SearchResultList);
            Assert.Equal("Search for a bus stop by 5 digit bus stop code", search.SearchTypeMessage);
            search.Search("5286", false);
            Assert.False(page.IsBusy);
            search.Search("52861", false);
            await done.Next();
            var found = Assert.Single(search.SearchResultList);
            Assert.Equal("Sainsbury's Ladbroke Grove (C) towards Notting Hill Gate or Paddington", found.Text);
            Assert.Equal("Bus stop found.", page.StatusMessage);
            search.Search("99999", false);
            await done.Next();
            Assert.Empty(search.SearchResultList);
            Assert.Equal("Unable to find any results.", page.StatusMessage);

            search.ChooseSearchType(EnumSearchType.Address);
            search.Search("w2 1ju", false);
            await done.Next();
            var address = Assert.Single(search.SearchResultList);
            Assert.Equal("Paddington Basin, London, W2 1JU", address.Text);
            Assert.Equal("Select an address to see nearby bus stops.", page.StatusMessage);

            search.LoadBusStopsNearAddress((string)address.Value);
            Assert.Null(await stopsLoaded.Next());
            Assert.Equal(3, page.BusStopVmList.Count);
            Assert.Equal(new[] { "490010776E", "490010776W" }, page.BusStopVmList.Take(2).Select(s => s.NaptanId).OrderBy(s => s));
        }

        [Fact]
        public async Task FavouritesAreAddedMovedRenamedDeletedAndKept()
        {
            var p = new AppParts();
            var stops = (await p.Service.GetNearestBusStopsAsync(51.51712, -0.2102, 3)).BusStops;
            var (a, b, c) = (stops[0], stops[1], stops[2]);
            var vm = new FavouritesPageVm(p.Storage, p.Analytics);

            vm.LoadFavourites(a);
            vm.AddToFavourites(b);
            vm.AddToFavourites(c);
            vm.AddToFavourites(new BusStop { Code = a.Code, NaptanId = a.NaptanId, Name = "again" });
            Assert.Equal(new[] { a.Code, b.Code, c.Code }, vm.FavouritesList.Select(s => s.Code));

            vm.MoveFavouriteBusStopUp(c.NaptanId);
            vm.MoveFavouriteBusStopDown(a.NaptanId);
            vm.MoveFavouriteBusStopDown(b.NaptanId);
            Assert.Equal(new[] { c.Code, a.Code, b.Code }, vm.FavouritesList.Select(s => s.Code));

            vm.ToggleEdit();
            vm.FavouritesList[0].CustomName = "Home";
            vm.FavouritesList[1].CustomName = " ";
            vm.ToggleEdit();
            vm.DeleteStop(b.NaptanId);

            var reopened = new FavouritesPageVm(p.Storage, p.Analytics);
            reopened.LoadFavourites(null);
            Assert.Equal(new[] { "Home", a.Name }, reopened.FavouritesList.Select(s => s.Name));
            Assert.Equal(new[] { c.Code, a.Code }, p.Storage.LoadSetting<List<BusStop>>("Favourites").Select(s => s.Code));

            reopened.DeleteStop(c.Code);
            Assert.Equal(new[] { a.Code }, reopened.FavouritesList.Select(s => s.Code));
            Assert.Single(p.Storage.LoadSetting<List<BusStop>>("Favourites"));
        }
    }
}

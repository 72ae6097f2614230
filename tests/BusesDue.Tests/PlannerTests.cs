/*
 * Drives the journey planner's view models against the shared API. The tests cover validation that
 * names the first missing choice, stop and address searches through adapter view models, and the
 * journeys listed for chosen places, modes and time. The device position comes from
 * GeolocatorImplementation.DevicePosition, which is set before the planner loads. Joining the
 * "api" collection serializes these tests with the other API tests, even though this class never
 * takes the fixture itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
    public class PlannerTests
    {
        [Fact]
        public async Task PlannerAsksForEachMissingChoiceInTurn()
        {
            // On a device with a decimal comma, the coordinates are still written with points.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var p = new AppParts();
            // The position must be set before Load, because the "My location" place below is built
            // from what Load obtained.
            GeolocatorImplementation.DevicePosition = new Position(51.52495, -0.2142);
            var vm = new JourneyPlannerPageVm(p.Service, p.Storage, p.Analytics);
            var centred = new Inbox<bool>();
            vm.OnCenterMap += () => centred.Put(true);

            vm.Load();
            // Waiting for OnCenterMap makes sure Load has finished before its results are checked.
            await centred.Next();
            // After Load, exactly modes 5 and 4 are checked, in that list order.
            Assert.Equal(new[] { 5, 4 }, vm.ModeOfTransportList.Where(m => m.IsChecked).Select(m => m.Id));

            // IsValid checks From, then To, then the modes. It stops at the first gap and puts its
            // message in StatusMessage, so each step below fills one gap and the message moves on
            // to the next.
            Assert.False(await vm.IsValid());
            Assert.Equal("Select a place to depart from.", vm.StatusMessage);

            vm.SelectingPlaceDirection = EnumDirection.From;
            vm.SetLocation();
            // The id joins latitude and longitude with a comma, and each number keeps a decimal
            // point. Under de-DE, 51.52495 would otherwise format as "51,52495" and make the id
            // ambiguous.
            Assert.Equal(("My location", "coord", "51.52495,-0.2142"), (vm.From.Description, vm.From.Type, vm.From.Id));
            Assert.False(await vm.IsValid());
            Assert.Equal("Select a place to go to.", vm.StatusMessage);

            vm.SelectingPlaceDirection = EnumDirection.To;
            // With a name and coordinates given, that name is used instead of "My location", and
            // the place goes to the side SelectingPlaceDirection now names.
            vm.SetLocation("Paddington Basin", 51.51862, -0.17533);
            // Both places are set now, so clearing every mode makes validation fail on the modes
            // alone.
            foreach (var mode in vm.ModeOfTransportList)
                mode.IsChecked = false;
            Assert.False(await vm.IsValid());
            Assert.Equal("Select your modes of transport.", vm.StatusMessage);

            vm.ModeOfTransportList.First(m => m.Name == "Bus").IsChecked = true;
            Assert.True(await vm.IsValid());
            // ChangeDirections swaps From and To, shown by their descriptions trading places.
            vm.ChangeDirections();
            Assert.Equal(("Paddington Basin", "My location"), (vm.From.Description, vm.To.Description));
        }

        [Fact]
        public async Task PlannerFindsStopsAndAddressesForItsPlaces()
        {
            var p = new AppParts();
            var vm = new JourneyPlannerPageVm(p.Service, p.Storage, p.Analytics);
            // Both adapters wrap the same page view model. Their searches write the page's
            // StatusMessage, and SetResult fills whichever side SelectingPlaceDirection names.
            var stops = new JourneyPlannerStopAdapterVm(vm);
            var addresses = new JourneyPlannerAddressAdapterVm(vm);
            var done = new Inbox<bool>();
            // OnSearchComplete is assigned with =, not subscribed with +=. Setting it to null
            // below stops the stop adapter from putting into the inbox the address adapter then
            // uses.
            stops.OnSearchComplete = () => done.Put(true);

            stops.Search("paddington", false);
            await done.Next();
            // A stop result's text is the stop name followed by its direction.
            Assert.Equal(new[] { "Paddington Station (L) towards Marble Arch", "Paddington Station (M) towards Westbourne Park" }, stops.SearchResultList.Select(r => r.Text));
            Assert.Equal("Select a stop.", vm.StatusMessage);
            vm.SelectingPlaceDirection = EnumDirection.From;
            stops.SetResult(stops.SearchResultList[0]);
            // A chosen stop becomes a Place of type "stop", with the stop's id and its result text
            // as the description.
            Assert.Equal(("stop", "490010776E", "Paddington Station (L) towards Marble Arch"), (vm.From.Type, vm.From.Id, vm.From.Description));

            stops.OnSearchComplete = null;
            addresses.OnSearchComplete = () => done.Put(true);
            addresses.Search("Portobello", false);
            await done.Next();
            var market = Assert.Single(addresses.SearchResultList);
            Assert.Equal("Select an address.", vm.StatusMessage);
            vm.SelectingPlaceDirection = EnumDirection.To;
            addresses.SetResult(market);
            // A chosen address becomes a Place of type "locator", whose id is its coordinates
            // joined by a comma.
            Assert.Equal(("locator", "51.51553,-0.20509", 51.51553), (vm.To.Type, vm.To.Id, vm.To.Lat));

            // The same inbox is reused. A search with no matches still signals completion, leaves
            // the list empty and sets the no-results message.
            addresses.Search("Atlantis", true);
            await done.Next();
            Assert.Empty(addresses.SearchResultList);
            Assert.Equal("Unable to find any results.", vm.StatusMessage);
        }

        [Fact]
        public async Task JourneysAreListedForTheChosenPlacesModesAndTime()
        {
            var p = new AppParts();
            var planner = new JourneyPlannerPageVm(p.Service, p.Storage, p.Analytics);
            planner.SelectingPlaceDirection = EnumDirection.From;
            // From is set by coordinates and To from a stop search result, so the journey request
            // mixes both kinds of place.
            planner.SetLocation("Kensal Rise", 51.53452, -0.21962);
            planner.SelectingPlaceDirection = EnumDirection.To;
            planner.SetStop(new SearchResult("Notting Hill Gate Station (G)", "490010213S", 51.50918, -0.1968));
            // Midnight UTC plus eight hours gives a departure time of 08:00 with a zero offset.
            var when = new DateTimeOffset(2024, 3, 4, 0, 0, 0, TimeSpan.Zero).Add(new TimeSpan(8, 0, 0));
            var vm = new JourneyPlannerRoutesPageVm(p.Service, p.Storage, p.Analytics);
            var loaded = new Inbox<string>();
            vm.OnLoadJourneysComplete += loaded.Put;

            // The modes are passed explicitly, not read from the planner's checked list.
            vm.LoadJourneys(planner.From, planner.To, new List<int> { 5, 4 }, true, when);
            Assert.Null(await loaded.Next());

            Assert.Equal("Select a journey.", vm.StatusMessage);
            // Journeys leave every eight minutes from the requested 08:00.
            Assert.Equal(new[] { "08:00", "08:08", "08:16" }, vm.JourneyList.Select(j => j.From.Time));
            var first = vm.JourneyList[0];
            // Duration is hours:minutes: 08:00 to 08:09 gives "00:09".
            Assert.Equal(("Kensal Rise Station", "Notting Hill Gate Station", "08:09", "00:09"), (first.From.Name, first.To.Name, first.To.Time, first.Duration));
            // JourneyPartsEnd is the journey's last leg, here the bus ride.
            Assert.Equal("Bus 52 towards Notting Hill Gate Station", first.JourneyPartsEnd.Description);
        }
    }
}

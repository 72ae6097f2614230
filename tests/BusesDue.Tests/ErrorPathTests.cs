/*
 * Checks how the view models report failures: a stop the API does not know, a response body that
 * cannot be read, searches with no text or no reachable server, and reloads that fail after a good
 * load. Each test wires a view model's completion event into an Inbox and awaits it. It then
 * checks busy flags, status messages, the data still shown and what reached Analytics.Exceptions.
 * A different server address is applied only within a using block around the call that should see
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusesDue.ViewModel;
using Xunit;

namespace BusesDue.Tests
{
    [Collection("api")]
    public class ErrorPathTests
    {
        /// <summary>
        /// This is the single fixture shared by the "api" collection.
        /// </summary>
        private readonly ApiFixture _api;

        public ErrorPathTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task ServerMessagesAndUnreadableBodiesBecomeFriendlyFailures()
        {
            var p = new AppParts();
            var vm = new BusesDueAtStopPageVm(p.Service, p.Storage, p.Analytics);
            var loaded = new Inbox<string>();
            vm.OnLoadBusStopAndArrivalTimesComplete += loaded.Put;

            // This id gets a not-found answer. The message names the id, nothing is loaded, and
            // nothing is sent to analytics, so not-found counts as an expected outcome rather than
            // an error.
            vm.LoadBusStopAndArrivalTimes("490000000X");
            Assert.Equal("Bus stop 490000000X could not be found.", await loaded.Next());
            // Both flags must be false: the load has ended, and it did not succeed.
            Assert.False(vm.Loaded || vm.IsBusy);
            Assert.Null(vm.BusStop);
            Assert.Empty(vm.BusArrivalList);
            Assert.Empty(p.Analytics.Exceptions);

            // A body that is no response at all (the empty 404 of a server without the API) is reported to analytics.
            using (_api.Use(_api.Url + "/none"))
            {
                // The load starts inside the block, so its request goes to the alternative address
                // and fails there.
                vm.LoadBusStopAndArrivalTimes("490011771S");
                Assert.Equal("Unexpected error, please contact us.", await loaded.Next());
            }
            Assert.False(vm.Loaded);
            // Assert.Single requires exactly one report over the whole test. The earlier not-found
            // load added none, and this one adds a description beginning with the data source's
            // method prefix.
            Assert.StartsWith("WebDataSourceBase.GetAsync - ", Assert.Single(p.Analytics.Exceptions));
        }

        [Fact]
        public async Task SearchesWithoutTextOrThatFailAtOnce_LeaveTheSearchFree()
        {
            var p = new AppParts();
            // The search control is reached through its page view model. That constructor's last
            // argument is passed as null here.
            var search = new BusStopsPageVm(p.Service, p.Storage, p.Analytics, null).SearchControlVm;
            var planner = new JourneyPlannerPageVm(p.Service, p.Storage, p.Analytics);
            var done = new Inbox<bool>();
            // OnSearchComplete carries no value, so true is put only to signal completion.
            search.OnSearchComplete += () => done.Put(true);

            // A cleared search box searches nothing.
            search.Search(null, false);
            planner.SearchStop(null, false);
            planner.SearchAddress(null, false);
            // The busy flags are read straight after the calls, so none of the null searches may
            // leave a search running.
            Assert.False(search.IsBusy || planner.IsBusy);

            // With no server address that can be asked, each search fails at once.
            search.SearchType = EnumSearchType.Route;
            // The search type is set to Route before the block, so both the failing search and the
            // retry at the end are route searches for "52".
            using (_api.Use("nowhere"))
            {
                search.Search("52", true);
                planner.SearchStop("Paddington", true);
                planner.SearchAddress("Portobello", true);
            }
            // Only the search control's completion is awaited. The planner's status is asserted
            // right afterwards, so its two failing searches must already have finished by this
            // point.
            await done.Next();
            Assert.False(search.IsBusy || planner.IsBusy);
            // A connection failure shows the same text as an empty result on both the search
            // control and the planner.
            Assert.Equal(("Unable to find any results.", "Unable to find any results."), (search.StatusMessage, planner.StatusMessage));

            // With the block ended, the same search on the fixture's usual address returns two
            // routes. This shows the failed search left the control able to search again.
            search.Search("52", true);
            await done.Next();
            Assert.Equal(2, search.SearchResultList.Count);
        }

        [Fact]
        public async Task FailedReloadsKeepWhatWasShown()
        {
            // The test gets a server of its own, so it can dispose that server partway through
            // without touching the shared fixture's server.
            var (server, url) = await ApiFixture.StartApi();
            using (_api.Use(url))
            {
                var p = new AppParts();
                p.Storage.SaveSetting("AutoRefreshTime", 0);
                var stop = new BusesDueAtStopPageVm(p.Service, p.Storage, p.Analytics);
                var status = new TransportStatusPageVm(p.Service, p.Analytics);
                var routes = new JourneyPlannerRoutesPageVm(p.Service, p.Storage, p.Analytics);
                var stopLoaded = new Inbox<string>();
                var arrivalsLoaded = new Inbox<string>();
                var statusLoaded = new Inbox<string>();
                var journeysLoaded = new Inbox<string>();
                stop.OnLoadBusStopAndArrivalTimesComplete += stopLoaded.Put;
                stop.OnLoadBusArrivalTimesComplete += arrivalsLoaded.Put;
                status.OnLineStatusesNowComplete += statusLoaded.Put;
                routes.OnLoadJourneysComplete += journeysLoaded.Put;
                var from = new BusesDue.DataModel.Place("490008663S", "Kensal Rise Station", "stop", 51.53452, -0.21962);
                var to = new BusesDue.DataModel.Place("W11 1LJ", "Portobello Road Market", "locator", 51.51553, -0.20509);

                stop.LoadBusStopAndArrivalTimes("490011771S");
                status.LoadLineStatusesNow();
                routes.LoadJourneys(from, to, new List<int> { 5 }, true, DateTimeOffset.Now);
                // A null message means the load succeeded. The three loads run at the same time,
                // and each is awaited on its own inbox.
                Assert.Null(await stopLoaded.Next());
                Assert.Null(await statusLoaded.Next());
                Assert.Null(await journeysLoaded.Next());
                // A snapshot of the arrivals is taken now to compare against after the failed
                // reload.
                var arrivals = stop.BusArrivalList.ToList();
                Assert.NotEmpty(arrivals);
                Assert.NotEmpty(routes.JourneyList);
                // After a successful load the text begins with ", ". After the failed reload
                // (checked below) it begins with "last updated at " and no leading comma.
                Assert.StartsWith(", last updated at ", stop.RefreshingText);

                // With the server gone, every later request fails to connect.
                await server.DisposeAsync();
                // Only the arrivals are reloaded, so the result comes on
                // OnLoadBusArrivalTimesComplete, not on the stop event.
                stop.LoadBusArrivalTimes();
                status.LoadLineStatusesNow();
                routes.LoadJourneys(from, to, new List<int> { 5 }, true, DateTimeOffset.Now);

                Assert.Equal("Problem connecting to server.", await arrivalsLoaded.Next());
                Assert.Equal("Problem connecting to server.", await statusLoaded.Next());
                Assert.Equal("Problem connecting to server.", await journeysLoaded.Next());
                // The arrivals list still holds the earlier items, so a failed reload leaves what
                // was already shown in place.
                Assert.Equal(arrivals, stop.BusArrivalList);
                Assert.StartsWith("last updated at ", stop.RefreshingText);
                // These counts are the ones the first, successful load produced: 11 Tube lines and
                // 3 journeys.
                Assert.Equal(11, status.LineStatusesNow["Tube"].Count);
                Assert.Equal(3, routes.JourneyList.Count);
                Assert.False(stop.IsBusy || status.IsBusyNow || routes.IsBusy);
                // Connection failures are not sent to analytics, unlike the unreadable body in the
                // first test.
                Assert.Empty(p.Analytics.Exceptions);
            }
        }
    }
}

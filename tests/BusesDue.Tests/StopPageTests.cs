/*
 * Tests the stop and route page view models. One case is a route whose current stop is not among
 * its stops. The other is how a highlighted route, saved in storage, moves its disruptions to the
 * front when the stop is opened again. LoadStop loads a fixed stop, waits for a successful load
 * and stops the page's timer. Two LoadStop calls on one AppParts share its storage, so the second
 * view model sees what the first saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusesDue.DataModel;
using BusesDue.ViewModel;
using Xunit;

namespace BusesDue.Tests
{
    [Collection("api")]
    public class StopPageTests
    {
        private static async Task<BusesDueAtStopPageVm> LoadStop(AppParts p)
        {
            var vm = new BusesDueAtStopPageVm(p.Service, p.Storage, p.Analytics);
            var loaded = new Inbox<string>();
            vm.OnLoadBusStopAndArrivalTimesComplete += loaded.Put;
            // Sainsbury's Ladbroke Grove (C): routes 52 and 452 towards Notting Hill Gate, 23 towards Paddington.
            vm.LoadBusStopAndArrivalTimes("490011771S");
            Assert.Null(await loaded.Next());
            // The timer is stopped so the page does nothing more on its own after the helper
            // returns.
            vm.StopTimer();
            return vm;
        }

        [Fact]
        public void ARouteWhoseCurrentStopIsNotOnIt_HasNoCurrentStop()
        {
            var p = new AppParts();
            var vm = new BusRoutePageVm(p.Storage, p.Analytics);
            var stops = new List<BusStop> { new BusStop { NaptanId = "490010776W" }, new BusStop { NaptanId = "490014621W" } };

            // The current stop's id matches neither listed stop, so no current stop is set, but
            // the list still holds both stops in their order.
            vm.LoadBusStops(new BusRoute("Route 7 towards Westbourne Park Station", stops, new BusStop { NaptanId = "490009001S" }));

            Assert.Null(vm.CurrentBusStop);
            Assert.Equal(new[] { "490010776W", "490014621W" }, vm.BusStopVmList.Select(s => s.NaptanId));
        }

        [Fact]
        public async Task DisruptionsOfHighlightedRoutesComeFirstWhenTheStopIsOpenedAgain()
        {
            var p = new AppParts();
            var vm = await LoadStop(p);
            // Before any highlight, the two route 23 disruptions come before the one for 52.
            Assert.Equal(new[] { "23", "23", "52" }, vm.BusDisruptionList.Select(d => d.Route));

            // Toggling route 52 is saved in p.Storage, so the second load, which uses the same
            // storage, puts 52's disruption first.
            vm.ToggleBusArrivalFilter(vm.BusArrivalList.First(a => a.Route == "52"));
            var again = await LoadStop(p);
            Assert.Equal(new[] { "52", "23", "23" }, again.BusDisruptionList.Select(d => d.Route));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusesDue.ViewModel;
using Xunit;

namespace BusesDue.Tests
{
    [Collection("api")]
    public class StopPageTests
    {
        // Sainsbury's Ladbroke Grove (C): routes 52 and 452 towards Notting Hill Gate, 23 towards Paddington.
        private const string Stop = "490011771S";

        private static async Task<BusesDueAtStopPageVm> LoadStop(AppParts p)
        {
            var vm = new BusesDueAtStopPageVm(p.Service, p.Storage, p.Analytics);
            var loaded = new Inbox<string>();
            vm.OnLoadBusStopAndArrivalTimesComplete += loaded.Put;
            vm.LoadBusStopAndArrivalTimes(Stop);
            Assert.Null(await loaded.Next());
            return vm;
        }

        [Fact]
        public async Task StopShowsArrivalsCountsDownRefreshesAndHighlightsChosenRoutes()
        {
            var p = new AppParts();
            p.Storage.SaveSetting("AutoRefreshTime", 2);
            var texts = new List<string>();
            var countdownDone = new Inbox<bool>();
            var refreshed = new Inbox<string>();
            var vm = await LoadStop(p);
            vm.OnSetRefreshingTextComplete += t => { lock (texts) texts.Add(t); };
            vm.OnRefreshCountdownComplete += () => countdownDone.Put(true);
            vm.OnLoadBusArrivalTimesComplete += refreshed.Put;

            Assert.True(vm.Loaded);
            Assert.Equal(("Sainsbury's Ladbroke Grove", 52861, "C"), (vm.Name, vm.Code, vm.Letter));
            Assert.Equal("52, 452, 23", vm.BusesCalling);
            Assert.Equal(new[] { "23", "452", "52" }, vm.BusArrivalList.Select(a => a.Route).Distinct().OrderBy(r => r));
            Assert.Equal(vm.BusArrivalList.OrderBy(a => a.TimeSpanDue), vm.BusArrivalList);
            foreach (var a in vm.BusArrivalList)
            {
                int mins = (int)Math.Floor(a.TimeSpanDue.TotalMinutes);
                Assert.Equal(mins <= 0 ? "Due" : mins == 1 ? "1 Min" : $"{mins} Mins", a.DueText);
                Assert.True(a.Highlight);
            }

            // The countdown reaches zero and the page asks for a refresh, as the view does, now as a timetable.
            await countdownDone.Next();
            lock (texts) Assert.Contains("updating in 1", texts);
            vm.SetBusArrivalDisplayType("Timetable");
            vm.LoadBusArrivalTimes();
            Assert.Null(await refreshed.Next());
            vm.StopTimer();
            lock (texts) Assert.Contains("updating...", texts);
            Assert.Equal("Timetable", p.Storage.LoadSetting<string>("BusArrivalDisplayType"));
            Assert.Equal(vm.BusArrivalList.OrderBy(a => a.TimeSpanDue), vm.BusArrivalList);
            Assert.All(vm.BusArrivalList, a => Assert.Matches(a.MinsDue <= 0 ? "^Due$" : @"^\d\d:\d\d$", a.DueText));

            // A chosen route alone stays highlighted and is saved for this stop; choosing it again lifts the filter.
            var bus52 = vm.BusArrivalList.First(a => a.Route == "52");
            vm.ToggleBusArrivalFilter(bus52);
            Assert.All(vm.BusArrivalList, a => Assert.Equal(a.Route == "52", a.Highlight));
            Assert.Equal(new[] { "52" }, p.Storage.LoadSetting<Dictionary<string, List<string>>>("BusFilters")[Stop]);
            vm.ToggleBusArrivalFilter(bus52);
            Assert.All(vm.BusArrivalList, a => Assert.True(a.Highlight));
            Assert.Empty(p.Storage.LoadSetting<Dictionary<string, List<string>>>("BusFilters")[Stop]);
        }

        [Fact]
        public async Task DisruptionsOfHighlightedRoutesComeFirstWhenTheStopIsOpenedAgain()
        {
            var p = new AppParts();
            var vm = await LoadStop(p);
            vm.StopTimer();

            Assert.Equal(new[] { "23", "23", "52" }, vm.BusDisruptionList.Select(d => d.Route));
            Assert.Contains(vm.BusDisruptionList, d => d.To == "Paddington Station" && d.DisruptionMessage.Contains("burst water main"));

            vm.ToggleBusArrivalFilter(vm.BusArrivalList.First(a => a.Route == "52"));
            var again = await LoadStop(p);
            again.StopTimer();

            Assert.Equal(new[] { "52", "23", "23" }, again.BusDisruptionList.Select(d => d.Route));
            Assert.All(again.BusArrivalList, a => Assert.Equal(a.Route == "52", a.Highlight));
        }

        [Fact]
        public async Task BusRouteLoadsBothDirectionsAndMapsTheCurrentStop()
        {
            var p = new AppParts();
            var vm = await LoadStop(p);
            vm.StopTimer();
            var routeLoaded = new Inbox<string>();
            vm.OnLoadBusRouteComplete += routeLoaded.Put;

            vm.LoadBusRoute("23");
            Assert.Null(await routeLoaded.Next());

            Assert.Equal(("23", true, false), (vm.SelectedBusRoute, vm.IsCurrentStopOnOutboundRoute, vm.IsCurrentStopOnInboundRoute));
            Assert.Equal("Route 23 towards Paddington Station", vm.OutboundBusRoute.Description);
            Assert.Equal("Route 23 towards Sainsbury's Ladbroke Grove", vm.InboundBusRoute.Description);
            Assert.Equal(Stop, vm.OutboundBusRoute.CurrentBusStop.NaptanId);
            Assert.Null(vm.InboundBusRoute.CurrentBusStop);
            Assert.Equal("490010776W", vm.InboundBusRoute.BusStops[0].NaptanId);

            var map = new BusRoutePageVm(p.Storage, p.Analytics);
            int centred = 0;
            map.OnCenterMap += () => centred++;
            map.LoadBusStops(vm.OutboundBusRoute);

            Assert.Equal(4, map.BusStopVmList.Count);
            Assert.Same(map.CurrentBusStop, map.BusStopVmList.Last());
            Assert.Equal((Stop, 0), (map.CurrentBusStop.NaptanId, map.CurrentBusStop.Index));
            Assert.Equal(new[] { Stop }, map.BusStopVmList.Where(s => s.ShowStick).Select(s => s.NaptanId));
            Assert.Equal((vm.OutboundBusRoute.Description, 1), (map.StatusMessage, centred));

            map.LoadBusStops(vm.InboundBusRoute);
            Assert.Null(map.CurrentBusStop);
            Assert.Equal(vm.InboundBusRoute.BusStops.Select(s => s.NaptanId), map.BusStopVmList.Select(s => s.NaptanId));
            Assert.Equal((vm.InboundBusRoute.Description, 1), (map.StatusMessage, centred));
        }
    }
}

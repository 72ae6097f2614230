using System.Linq;
using System.Threading.Tasks;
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
            vm.StopTimer();
            return vm;
        }

        [Fact]
        public async Task DisruptionsOfHighlightedRoutesComeFirstWhenTheStopIsOpenedAgain()
        {
            var p = new AppParts();
            var vm = await LoadStop(p);
            Assert.Equal(new[] { "23", "23", "52" }, vm.BusDisruptionList.Select(d => d.Route));

            vm.ToggleBusArrivalFilter(vm.BusArrivalList.First(a => a.Route == "52"));
            var again = await LoadStop(p);
            Assert.Equal(new[] { "52", "23", "23" }, again.BusDisruptionList.Select(d => d.Route));
        }
    }
}

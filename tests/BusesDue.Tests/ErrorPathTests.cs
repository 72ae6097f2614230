using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BusesDue.ServiceAgents.DataSources;
using BusesDue.ServiceAgents.DataSources.Responses;
using BusesDue.ViewModel;
using CalraLor.Library.Common;
using CalraLor.Library.ServiceAgents.DataSources.Responses;
using CommonServiceLocator;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xunit;

namespace BusesDue.Tests
{
    [Collection("api")]
    public class ErrorPathTests
    {
        private readonly ApiFixture _api;

        public ErrorPathTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task UnknownStopShowsTheServersModelStateMessage()
        {
            var p = new AppParts();
            var vm = new BusesDueAtStopPageVm(p.Service, p.Storage, p.Analytics);
            var loaded = new Inbox<string>();
            vm.OnLoadBusStopAndArrivalTimesComplete += loaded.Put;

            vm.LoadBusStopAndArrivalTimes("490000000X");

            Assert.Equal("Bus stop 490000000X could not be found.", await loaded.Next());
            Assert.False(vm.Loaded);
            Assert.Null(vm.BusStop);
            Assert.Empty(vm.BusArrivalList);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public async Task ServerMessageAndUnreadableBodiesBecomeFriendlyFailures()
        {
            // A handler on the way (the app registers its own provider for this) that loses the "an" header:
            // the server answers with only a Message.
            ServiceLocator.SetLocatorProvider(() => new Locator());
            try
            {
                var p = new AppParts();
                var vm = new TransportStatusPageVm(p.Service, p.Analytics);
                var now = new Inbox<string>();
                vm.OnLineStatusesNowComplete += now.Put;
                vm.LoadLineStatusesNow();
                Assert.Equal("An error has occured.", await now.Next());
                Assert.Empty(vm.LineStatusesNow);
                Assert.Empty(p.Analytics.Exceptions);
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }

            // A body that is no response at all (here the empty 404 of an unknown route) is reported to analytics.
            var analytics = new RecordingAnalytics();
            var source = new TflDataSource(analytics);
            var response = await source.GetAsync<LineStatusesResponse>($"{source.BaseUrl}/api/tfl/GetTubeMap");
            Assert.Equal((EnumResponseResult.Failure, "Unexpected error, please contact us."), (response.Result, response.FriendlyErrorMessage));
            Assert.StartsWith("WebDataSourceBase.GetAsync - ", Assert.Single(analytics.Exceptions));
        }

        [Fact]
        public async Task UnreachableServerIsReportedAsAConnectionProblem()
        {
            using (_api.Use(ApiFixture.ClosedUrl()))
            {
                var p = new AppParts();
                var stop = new BusesDueAtStopPageVm(p.Service, p.Storage, p.Analytics);
                var stopLoaded = new Inbox<string>();
                stop.OnLoadBusStopAndArrivalTimesComplete += stopLoaded.Put;
                stop.LoadBusStopAndArrivalTimes("490011771S");
                Assert.Equal("Problem connecting to server.", await stopLoaded.Next());
                Assert.False(stop.Loaded);

                GeolocatorImplementation.DevicePosition = new Position(51.51712, -0.2102);
                var map = new BusStopsPageVm(p.Service, p.Storage, p.Analytics, p.Alerts);
                var mapLoaded = new Inbox<string>();
                map.LoadBusStopsComplete += mapLoaded.Put;
                map.LoadBusStops();
                Assert.Equal("Problem connecting to server.", await mapLoaded.Next());
                Assert.Empty(map.BusStopVmList);
                Assert.False(map.IsBusy);
                Assert.Empty(p.Analytics.Exceptions);
            }
        }

        [Fact]
        public async Task FailedReloadsKeepWhatWasShown()
        {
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
                Assert.Null(await stopLoaded.Next());
                Assert.Null(await statusLoaded.Next());
                Assert.Null(await journeysLoaded.Next());
                var arrivals = stop.BusArrivalList.ToList();
                Assert.NotEmpty(arrivals);
                Assert.NotEmpty(routes.JourneyList);
                Assert.StartsWith(", last updated at ", stop.RefreshingText);

                await server.DisposeAsync();
                stop.LoadBusArrivalTimes();
                status.LoadLineStatusesNow();
                routes.LoadJourneys(from, to, new List<int> { 5 }, true, DateTimeOffset.Now);

                Assert.Equal("Problem connecting to server.", await arrivalsLoaded.Next());
                Assert.Equal("Problem connecting to server.", await statusLoaded.Next());
                Assert.Equal("Problem connecting to server.", await journeysLoaded.Next());
                Assert.Equal(arrivals, stop.BusArrivalList);
                Assert.StartsWith("last updated at ", stop.RefreshingText);
                Assert.Equal(11, status.LineStatusesNow["Tube"].Count);
                Assert.Equal(3, routes.JourneyList.Count);
                Assert.False(stop.IsBusy || status.IsBusyNow || routes.IsBusy);
            }
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key)
            {
                if (serviceType != typeof(IHttpClientHandlerProvider)) throw new InvalidOperationException();
                return new LosingHeaderProvider();
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return Enumerable.Empty<object>();
            }
        }

        private sealed class LosingHeaderProvider : IHttpClientHandlerProvider
        {
            public HttpClientHandler Get()
            {
                return new LosingHeaderHandler();
            }
        }

        private sealed class LosingHeaderHandler : HttpClientHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.Headers.Remove("an");
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}

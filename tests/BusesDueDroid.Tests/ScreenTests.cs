using System;
using System.Globalization;
using System.Linq;
using Android.StandIn;
using Android.Widget;
using BusesDue.DataModel;
using BusesDue.Droid;
using BusesDue.Droid.ViewModel;
using BusesDue.Tests;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xunit;

namespace BusesDueDroid.Tests
{
    /// <summary>The app's screens, driven as a user would: nearby stops and search, the stop and route pages,
    /// favourites, the journey planner's selector, journeys and details, and the premium page.</summary>
    [Collection("app")]
    public class ScreenTests : IDisposable
    {
        private readonly AppFixture _app;

        public ScreenTests(AppFixture app)
        {
            _app = app;
        }

        // The device and the process-wide view models are left as the other tests expect them.
        public void Dispose()
        {
            GeolocatorImplementation.DevicePosition = null;
            DeviceState.GpsOn = true;
            DeviceState.LocationPermissionGranted = GeolocatorImplementation.PermissionGranted = true;
            // The view models are reset inside Host.Run, as every other ViewModelLocator access in
            // this file is.
            Host.Run(() =>
            {
                var stops = ViewModelLocator.BusStopsPageVm;
                // ToggleSearch flips the panel, so it is called only when the panel is showing.
                // Calling it unconditionally would open a closed panel.
                if (stops.ShowSearchControl)
                    stops.ToggleSearch();
                // Empty places mean the next planner test starts with neither From nor To chosen.
                ViewModelLocator.JourneyPlannerPageVm.From = new Place();
                ViewModelLocator.JourneyPlannerPageVm.To = new Place();
            });
        }

        /// <summary>Starts the app at a position (the nearest stop is row 0 of the nearby list).</summary>
        private void StartAt(double lat, double lon, bool fresh = true, params (string, string)[] stored)
        {
            // The position is set before Start, so the app's first fix is this one.
            GeolocatorImplementation.DevicePosition = new Position(lat, lon);
            // A new process would hold no stops from an earlier start.
            Host.Run(() => ViewModelLocator.BusStopsPageVm.BusStopVmList.Clear());
            // Each stored pair is a setting key and its value as text, e.g.
            // ("NumberOfStopsPerMap", "10").
            _app.Start(fresh, stored);
        }

        private void OpenNearestStop(double lat, double lon, bool fresh = true, params (string, string)[] stored)
        {
            StartAt(lat, lon, fresh, stored);
            Host.Item("list_busstops", 0);
        }

        /// <summary>The rows of a shown list, as the screen lists them.</summary>
        private static string[] Rows(string list)
        {
            // The list's header is the first line whose trimmed text starts with the id and a
            // space. Its rows are the more deeply indented lines that follow.
            var lines = Host.Screen().Split('\n');
            var at = Array.FindIndex(lines, l => l.TrimStart().StartsWith(list + " "));
            if (at < 0)
                return new string[0];
            var indent = lines[at].Length - lines[at].TrimStart().Length;
            // For example, a header at indent 2 followed by "    row 0: E | X" gives "E | X".
            // Collection stops at the first line indented 2 or less. Only the first ": " is cut,
            // so row text that itself contains ": " is kept whole. A list not on screen gives an
            // empty array.
            return lines.Skip(at + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent)
                .Select(l => l.Trim()).Where(l => l.StartsWith("row ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
        }

        private static string Text(string id) => Host.Get(() => ((TextView)Host.Find(id)).Text);

        /// <summary>
        /// Whether typing alone starts a search depends on the search type and the text length, as
        /// the tests below show.
        /// </summary>
        private static void Search(string typeButton, string text)
        {
            Host.Tap("btn_toggle_search");
            Host.Tap(typeButton);
            Host.Type("edit_search", text);
        }

        [Fact]
        public void NearbyStops_FromTheLocation_ListsTheNearestFirst_ATapOpensTheStop()
        {
            // The stored setting limits the nearby list to exactly 10 rows.
            StartAt(51.5171, -0.2102, true, ("NumberOfStopsPerMap", "10"));
            Assert.Equal("Click on a bus stop to see arrival times.", Text("text_status_message"));
            var rows = Rows("list_busstops");
            Assert.Equal(10, rows.Length);
            // A nearby row reads letter | name in capitals | direction.
            Assert.StartsWith("E | LADBROKE GROVE STATION | Towards Notting Hill Gate or Paddington", rows[0]);

            Host.Item("list_busstops", 0);
            Assert.IsType<BusStopPageActivity>(Host.ResumedActivity);
            Assert.Equal("Ladbroke Grove Station", Text("text_busstop_name"));
        }

        [Fact]
        public void NearbyStops_NoPermissionNoGps_AsksForThem_AndSaysTheLocationIsUnknown()
        {
            DeviceState.GpsOn = false;
            // Permission is denied both to the app's DeviceState and to the geolocator, so both
            // sides agree. Dispose grants it again.
            DeviceState.LocationPermissionGranted = GeolocatorImplementation.PermissionGranted = false;
            _app.Start();

            Assert.True(AppFixture.Recorded("toast: Location access needed."));
            Assert.True(AppFixture.Recorded("toast: Could not find your location."));
            Assert.Equal("Device location unknown", Host.Get(() => Host.OpenDialog.TitleText));
            Host.Button("positive");
            // The positive button of the location dialog opens the device's location settings.
            Assert.True(AppFixture.Recorded("intent: Intent { act=android.settings.LOCATION_SOURCE_SETTINGS"));
            Assert.Equal("Unable to locate your current location.", Text("text_status_message"));
        }

        [Fact]
        public void NearbyStopsAndAddressSearch_WithADecimalComma_FindTheStopsThere()
        {
            // The host's culture is captured first, so the finally block can put it back for later
            // tests.
            var culture = Host.Get(() => CultureInfo.CurrentCulture);
            Host.Run(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
            try
            {
                StartAt(51.5171, -0.2102);
                Assert.StartsWith("E | LADBROKE GROVE STATION", Rows("list_busstops")[0]);

                Search("btn_search_address", "Paddington");
                Host.Item("list_search_results", 0);
                // Under de-DE, both the nearby search and the address search must still find the
                // stops at these coordinates.
                Assert.Contains("PADDINGTON STATION", Rows("list_busstops")[0]);
            }
            finally
            {
                Host.Run(() => CultureInfo.CurrentCulture = culture);
            }
        }

        [Fact]
        public void SearchByRoute_TooShortWaits_TheButtonSearches_ADirectionOpensTheRoutePage()
        {
            StartAt(51.5171, -0.2102);
            Search("btn_search_route", "52");
            // Typing "52" alone starts no route search. The search button below forces it.
            Assert.Empty(Rows("list_search_results"));

            Host.Tap("btn_search");
            Assert.Equal(new[] { "Route 52 towards Kensal Rise Station", "Route 52 towards Notting Hill Gate Station" }, Rows("list_search_results"));
            Assert.Equal("Please select a bus route.", Text("text_status_message"));

            // Row 1 is the direction towards Notting Hill Gate Station.
            Host.Item("list_search_results", 1);
            Assert.IsType<BusRoutePageActivity>(Host.ResumedActivity);
            Assert.Equal("Route 52 towards Notting Hill Gate Station", Title());
            Assert.Equal(new[] { "A", "C", "E", "G" }, Rows("list_busstops").Select(r => r.Substring(0, 1)));
        }

        [Fact]
        public void ARouteRunningOneWay_IsFound_AndShownOnItsStopsPage()
        {
            StartAt(51.5166, -0.1773);
            Search("btn_search_route", "7");
            Host.Tap("btn_search");
            // One direction of route 7 has no destination name, so its row ends at "towards".
            Assert.Equal(new[] { "Route 7 towards", "Route 7 towards Westbourne Park Station" }, Rows("list_search_results"));

            // Closing the search panel brings back the nearby list, whose row 0 is the stop
            // nearest to this position.
            Host.Tap("btn_toggle_search");
            Host.Item("list_busstops", 0);
            Host.Tab(2);
            Assert.Equal(new[] { "23", "7" }, Rows("list_routes"));
            Host.Item("list_routes", 1);
            Assert.Equal("Westbourne Park Station", Text("OutboundButton"));
        }

        [Fact]
        public void SearchByStopCode_FiveDigitsFindTheStop_WhichOpens()
        {
            StartAt(51.5171, -0.2102);
            // Four digits start no search. Five digits do: 99999 finds nothing, and 73941 finds
            // one stop.
            Search("btn_search_stopcode", "7394");
            Assert.Empty(Rows("list_search_results"));
            Host.Type("edit_search", "99999");
            Assert.Equal("Unable to find any results.", Text("text_status_message"));

            Host.Type("edit_search", "73941");
            Assert.Equal(new[] { "Ladbroke Grove Station (F) towards Kensal Rise" }, Rows("list_search_results"));
            Assert.Equal("Bus stop found.", Text("text_status_message"));

            Host.Item("list_search_results", 0);
            Assert.Equal("F", Text("text_busstop_letter"));
        }

        [Fact]
        public void SearchByAddress_ListsTheStopsNearTheChosenAddress()
        {
            StartAt(51.5171, -0.2102);
            // "Pa" is too short to search. "Paddington" returns one address.
            Search("btn_search_address", "Pa");
            Assert.Empty(Rows("list_search_results"));

            Host.Type("edit_search", "Paddington");
            Assert.Equal(new[] { "Paddington Basin, London, W2 1JU" }, Rows("list_search_results"));

            Host.Item("list_search_results", 0);
            // Choosing the address closes the panel and reloads the nearby list around that
            // address, with a toast recorded.
            Assert.False(Shown("search_panel"));
            Assert.Contains("PADDINGTON STATION", Rows("list_busstops")[0]);
            Assert.True(AppFixture.Recorded("toast: Loading more bus stops..."));
        }

        [Fact]
        public void StopPage_ShowsTheStopAndItsArrivals_AndCountsDownToARefresh()
        {
            // With AutoRefreshTime "3", the countdown runs 3, 2, 1, then reloads and starts again
            // at 3.
            OpenNearestStop(51.51712, -0.2102, true, ("AutoRefreshTime", "3"));
            Assert.Equal("E", Text("text_busstop_letter"));
            Assert.Equal("Buses: 52, 452, 23", Text("text_buses"));
            var rows = Rows("list_arrivaltimes");
            // Each row reads route | destination | time. One minute is "1 Min"; other counts use
            // "Mins".
            Assert.All(rows, r => Assert.Matches(@"^((52|452) \| Notting Hill Gate Station|23 \| Paddington Station) \| (Due|1 Min|\d+ Mins)$", r));
            Assert.Contains(rows, r => r.StartsWith("23 |"));
            // "Due" counts as 0. Otherwise the number is taken from the third field, e.g. "23 |
            // Paddington Station | 4 Mins" gives 4, so the list must already be in ascending
            // order.
            var mins = rows.Select(r => r.EndsWith("Due") ? 0 : int.Parse(r.Split(" | ")[2].Split(' ')[0])).ToList();
            Assert.Equal(mins.OrderBy(m => m), mins);

            // Each second counts down; at the end the times are loaded again and it starts again from 3.
            AppFixture.WaitUntil(() => Text("text_more_info") == "Code 73940, updating in 2");
            Assert.Equal("Code 73940, updating in 2", Text("text_more_info"));
            // Each reload sets a new adapter, so a change in the adapter's identity marks a
            // reload.
            var times = Host.Get(() => ((ListView)Host.Find("list_arrivaltimes")).Adapter);
            AppFixture.WaitUntil(() => Host.Get(() => ((ListView)Host.Find("list_arrivaltimes")).Adapter) != times);
            Assert.NotSame(times, Host.Get(() => ((ListView)Host.Find("list_arrivaltimes")).Adapter));
            // Right after the reload the countdown is back at 3.
            Assert.Equal("Code 73940, updating in 3", Text("text_more_info"));

            // A pull loads them at once.
            times = Host.Get(() => ((ListView)Host.Find("list_arrivaltimes")).Adapter);
            Host.Swipe("swipe_container_arrivaltimes");
            Assert.NotSame(times, Host.Get(() => ((ListView)Host.Find("list_arrivaltimes")).Adapter));
            // The absence of "(refreshing)" shows the pull's refresh indicator has been cleared.
            Assert.DoesNotContain("(refreshing)", Host.Screen());
        }

        [Fact]
        public void StopPage_ATappedRouteIsHighlighted_SavedForThatStopOnly_ATimetableShowsClockTimes()
        {
            // Sainsbury's Ladbroke Grove (C): no other test highlights there.
            OpenNearestStop(51.52495, -0.2142, true, ("BusArrivalDisplayType", "Timetable"));
            Assert.All(Rows("list_arrivaltimes"), r => Assert.Matches(@" \| (Due|\d\d:\d\d)$", r));
            // Tapping the 452 row leaves 452 bright and dims every other route.
            Host.Item("list_arrivaltimes", Array.FindIndex(Rows("list_arrivaltimes"), r => r.StartsWith("452 |")));
            Assert.All(Rows("list_arrivaltimes"), r => Assert.Equal(!r.StartsWith("452 |"), r.EndsWith("(dimmed)")));

            // This position's nearest stop is D. fresh is false, so the storage is kept, and D
            // shows nothing dimmed: the highlight was saved for stop C only.
            OpenNearestStop(51.5251, -0.21398, false);
            Assert.Equal("D", Text("text_busstop_letter"));
            Assert.DoesNotContain(Rows("list_arrivaltimes"), r => r.EndsWith("(dimmed)"));

            OpenNearestStop(51.52495, -0.2142, false);
            Assert.Equal("C", Text("text_busstop_letter"));
            Assert.All(Rows("list_arrivaltimes"), r => Assert.Equal(!r.StartsWith("452 |"), r.EndsWith("(dimmed)")));
            // Tapping 452 again on stop C clears the highlight entirely.
            Host.Item("list_arrivaltimes", Array.FindIndex(Rows("list_arrivaltimes"), r => r.StartsWith("452 |")));
            Assert.DoesNotContain(Rows("list_arrivaltimes"), r => r.EndsWith("(dimmed)"));
        }

        [Fact]
        public void StopPage_LoadError_ShowsTryAgain_WhichLoadsTheStop()
        {
            StartAt(51.5171, -0.2102);
            // Only the opening of the stop sees the closed address.
            using (_app.Api.Use(ApiFixture.ClosedUrl()))
            {
                Host.Item("list_busstops", 0);
            }
            Assert.Equal("Try again", Text("btn_reload_stop"));
            Assert.Empty(Rows("list_arrivaltimes"));
            Assert.True(AppFixture.Recorded("toast: Problem connecting to server."));

            Host.Tap("btn_reload_stop");
            // Once the API works again, the reload loads the stop and hides the button.
            Assert.False(Shown("btn_reload_stop"));
            Assert.Equal("Ladbroke Grove Station", Text("text_busstop_name"));
        }

        [Fact]
        public void StopPage_Disruptions_ListTheRoutesNotices()
        {
            OpenNearestStop(51.51712, -0.2102);
            Host.Tab(1);
            Assert.Equal(new[]
            {
                "23 | Buses are delayed near Paddington Station because of a burst water main.",
                "23 | Stop M at Paddington Station is moved 50 metres west.",
                "52 | Some journeys are diverted via Portobello Road because of roadworks at Ladbroke Grove Station.",
            }, Rows("list_disruptions"));
        }

        [Fact]
        public void StopPage_ARoutesDirection_OpensTheRoutePageWithTheStopMarked_WhoseStopsOpen()
        {
            OpenNearestStop(51.51712, -0.2102);
            Host.Tab(2);
            Assert.Equal(new[] { "52", "452", "23" }, Rows("list_routes"));
            // Row 2 is route 23.
            Host.Item("list_routes", 2);
            Assert.Equal("Route 23 towards", Text("textview_selectroutelabel"));
            Assert.Equal("Paddington Station", Text("OutboundButton"));

            Host.Tap("OutboundButton");
            Assert.Equal("Route 23 towards Paddington Station", Title());
            var stops = Rows("list_busstops");
            Assert.Equal(new[] { "C", "E", "J", "L" }, stops.Select(r => r.Substring(0, 1)));
            // Row 1, stop E, carries the background mark of the stop the route page was opened
            // from.
            Assert.Equal(1, Array.FindIndex(stops, r => r.Contains("(background")));

            Host.Item("list_busstops", 3);
            Assert.Equal("L", Text("text_busstop_letter"));
            Assert.Equal("Paddington Station", Text("text_busstop_name"));
        }

        [Fact]
        public void Favourites_AddRenameMoveDelete_KeptAfterARestart()
        {
            OpenNearestStop(51.51712, -0.2102);
            Host.Menu("menu_add_favourite");
            // A second add of the same stop leaves it in the list only once, as the E, F check
            // after the restart shows.
            Host.Menu("menu_add_favourite");
            OpenNearestStop(51.5173, -0.21001, false);
            Host.Menu("menu_add_favourite");
            // The restart keeps storage, so the favourites come back from what was saved.
            _app.Start(fresh: false);
            Host.Nav("nav_favourites");
            Assert.Equal(new[] { "E", "F" }, Rows("list_favourites").Select(r => r.Substring(0, 1)));

            Host.Tap("btn_edit_favourites");
            Assert.Equal("Done", Text("btn_edit_favourites"));
            // The typed name goes to the first favourite, E, and its move-down control then puts
            // it below F. Tapping Done saves both changes.
            Host.Type("etBusStopName", "Home");
            Host.Tap("ivMoveDown");
            Host.Tap("btn_edit_favourites");
            var rows = Rows("list_favourites");
            Assert.StartsWith("F | Ladbroke Grove Station", rows[0]);
            Assert.StartsWith("E | Home", rows[1]);

            // Row 0 is now F. Long-tapping it and confirming deletes it, so only the renamed E
            // survives the next restart.
            Host.Item("list_favourites", 0, longTap: true);
            Host.Button("positive");
            _app.Start(fresh: false);
            Host.Nav("nav_favourites");
            Assert.Equal(new[] { "E | Home | Towards Notting Hill Gate or Paddington | 52, 452, 23" }, Rows("list_favourites"));

            Host.Item("list_favourites", 0);
            Assert.IsType<BusStopPageActivity>(Host.ResumedActivity);
        }

        [Fact]
        public void JourneyPlanner_FromAStopToAnAddress_ListsJourneys_AndTheirDetails()
        {
            _app.Start();
            Host.Nav("nav_planjourney");
            // Tapping the From field opens the selector, titled From, with stop search active.
            Host.Tap("fromEditText");
            Assert.Equal("From", Title());
            Host.Type("searchEditText", "Sainsbury");
            Assert.Equal("Select a stop.", Text("txtStatus"));
            Host.Item("searchResultList", 0);

            Host.Tap("toEditText");
            Host.Tap("radioAddressSearch");
            // Switching to address search changes the field's hint.
            Assert.Equal(" Enter Address or Postcode", Host.Get(() => ((EditText)Host.Find("searchEditText")).Hint));
            Host.Type("searchEditText", "Paddington");
            Host.Item("searchResultList", 0);
            // Choosing a result returns to the planner with both places filled in.
            Assert.Equal("Sainsbury's Ladbroke Grove (C) towards Notting Hill Gate or Paddington", Text("fromEditText"));
            Assert.Equal("Paddington Basin, London, W2 1JU", Text("toEditText"));

            Host.Tap("btnPlanJourney");
            var journeys = Rows("journeyList");
            Assert.Equal(3, journeys.Length);
            // Each row reads departure - arrival, two spaces, then the duration.
            Assert.All(journeys, j => Assert.Matches(@"^\d\d:\d\d - \d\d:\d\d  00:06$", j));

            Host.Item("journeyList", 0);
            Assert.IsType<JourneyPlannerRouteDetailsPageActivity>(Host.ResumedActivity);
            var parts = Rows("journeyPartsList");
            Assert.Matches(@"^image tfl_bus \| \d\d:\d\d \| 6 mins \| Sainsbury's Ladbroke Grove \(Stop C\) \| Bus 23 towards Paddington Station$", parts[0]);
            Assert.Matches(@"^\d\d:\d\d \| Paddington Station \(Stop L\)$", parts[1]);
        }

        [Fact]
        public void JourneyPlanner_MyLocationWithoutAFix_SetsNoPlace()
        {
            // A new process has no position before its first fix.
            Host.Run(() => ViewModelLocator.JourneyPlannerPageVm.MyLocation = null);
            _app.Start();
            Host.Nav("nav_planjourney");
            Host.Tap("fromEditText");

            // Without a fix, My location returns to the planner and leaves From empty.
            Host.Tap("btnMyLocation");
            Assert.IsType<MainActivity>(Host.ResumedActivity);
            Assert.Equal("", Text("fromEditText"));
        }

        [Fact]
        public void PremiumPage_RemovingAdverts_IsAnsweredUnpaid_AndNothingIsStored()
        {
            _app.Start();
            Host.Nav("nav_settings");
            Host.PrefClick("GDPRSettings");
            Consent.Answer(false);
            Host.Idle();
            Assert.IsType<PremiumPageActivity>(Host.ResumedActivity);

            Host.Tap("radioButtonNoAds");
            // Confirming the no-ads purchase fails here. No AdSettings value is stored, and the
            // app returns to MainActivity.
            Host.Button("positive");
            Assert.True(AppFixture.Recorded("toast: Purchase of noads failed."));
            Assert.Null(AppFixture.Setting("AdSettings"));
            Assert.IsType<MainActivity>(Host.ResumedActivity);
        }

        private static bool Shown(string id) => AppFixture.Shown(id);

        /// <summary>
        /// The title is read from the toolbar, not from a TextView.
        /// </summary>
        private static string Title() => Host.Get(() => ((AndroidX.AppCompat.Widget.Toolbar)Host.Find("toolbar")).Title);
    }
}

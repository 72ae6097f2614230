#pragma warning disable 1591
// Made from Resources/ by make-resource-designer.py (Debian's aapt), as Xamarin.Android generates it.

namespace BusesDue.Droid
{
	public partial class Resource
	{
		public partial class Array
		{
			public const int AppThemeSelected_values = 0x7f080003;
			public const int AutoRefreshTime_values = 0x7f080005;
			public const int BusArrivalDisplayType_values = 0x7f080004;
			public const int busStop_tabs = 0x7f080002;
			public const int NumberOfStopsPerMap_values = 0x7f080006;
			public const int Tabs = 0x7f080000;
			public const int transportStatus_tabs = 0x7f080001;
		}
		public partial class Attribute
		{
			public const int menu = 0x7f010000;
		}
		public partial class Color
		{
			public const int background_line_bakerloo = 0x7f050003;
			public const int background_line_central = 0x7f050005;
			public const int background_line_circle = 0x7f050007;
			public const int background_line_default = 0x7f050023;
			public const int background_line_district = 0x7f050009;
			public const int background_line_dlr = 0x7f05000b;
			public const int background_line_elizabeth = 0x7f050021;
			public const int background_line_hammersmith_city = 0x7f05000d;
			public const int background_line_jubilee = 0x7f05000f;
			public const int background_line_metropolitan = 0x7f050011;
			public const int background_line_northern = 0x7f050013;
			public const int background_line_overground = 0x7f050015;
			public const int background_line_piccadilly = 0x7f050017;
			public const int background_line_tfl_rail = 0x7f05001f;
			public const int background_line_tram = 0x7f05001d;
			public const int background_line_victoria = 0x7f050019;
			public const int background_line_waterloo_city = 0x7f05001b;
			public const int colorApplicationTextColour = 0x7f050001;
			public const int colorPrimary = 0x7f050000;
			public const int foreground_line_bakerloo = 0x7f050002;
			public const int foreground_line_central = 0x7f050004;
			public const int foreground_line_circle = 0x7f050006;
			public const int foreground_line_default = 0x7f050022;
			public const int foreground_line_district = 0x7f050008;
			public const int foreground_line_dlr = 0x7f05000a;
			public const int foreground_line_elizabeth = 0x7f050020;
			public const int foreground_line_hammersmith_city = 0x7f05000c;
			public const int foreground_line_jubilee = 0x7f05000e;
			public const int foreground_line_metropolitan = 0x7f050010;
			public const int foreground_line_northern = 0x7f050012;
			public const int foreground_line_overground = 0x7f050014;
			public const int foreground_line_piccadilly = 0x7f050016;
			public const int foreground_line_tfl_rail = 0x7f05001e;
			public const int foreground_line_tram = 0x7f05001c;
			public const int foreground_line_victoria = 0x7f050018;
			public const int foreground_line_waterloo_city = 0x7f05001a;
		}
		public partial class Dimension
		{
			public const int toast_offset = 0x7f060000;
		}
		public partial class Drawable
		{
			public const int tfl_all = 0x7f020000;
			public const int tfl_bike = 0x7f020001;
			public const int tfl_bus = 0x7f020002;
			public const int tfl_coach = 0x7f020003;
			public const int tfl_dlr = 0x7f020004;
			public const int tfl_national_rail = 0x7f020005;
			public const int tfl_river_bus = 0x7f020006;
			public const int tfl_serious_delays = 0x7f020007;
			public const int tfl_tfl_rail = 0x7f020008;
			public const int tfl_tram = 0x7f020009;
		}
		public partial class Id
		{
			public const int arriving = 0x7f0b0028;
			public const int banner_fragment = 0x7f0b0005;
			public const int bannerad = 0x7f0b001e;
			public const int btn_edit_favourites = 0x7f0b0019;
			public const int btn_reload_status = 0x7f0b0063;
			public const int btn_reload_stop = 0x7f0b0060;
			public const int btn_search = 0x7f0b0057;
			public const int btn_search_address = 0x7f0b0051;
			public const int btn_search_route = 0x7f0b0052;
			public const int btn_search_stopcode = 0x7f0b0053;
			public const int btn_toggle_search = 0x7f0b004e;
			public const int btnMyLocation = 0x7f0b0032;
			public const int btnPlanJourney = 0x7f0b0031;
			public const int btnSearch = 0x7f0b0036;
			public const int buses_calling = 0x7f0b000f;
			public const int CancelButton = 0x7f0b004c;
			public const int chkMOT = 0x7f0b0045;
			public const int container = 0x7f0b0004;
			public const int content_frame = 0x7f0b000a;
			public const int departing = 0x7f0b0027;
			public const int drawer_layout = 0x7f0b0006;
			public const int edit_search = 0x7f0b0056;
			public const int etBusStopName = 0x7f0b001b;
			public const int FeedbackBtn = 0x7f0b0068;
			public const int fromEditText = 0x7f0b002a;
			public const int giveFeedbackRelativeLayout = 0x7f0b0042;
			public const int giveFeedbackRelativeLayoutGiveFeedbackButton = 0x7f0b0044;
			public const int giveFeedbackRelativeLayoutNoThanksButton = 0x7f0b0043;
			public const int helpfulRelativeLayout = 0x7f0b003c;
			public const int helpfulRelativeLayoutNoButton = 0x7f0b003d;
			public const int helpfulRelativeLayoutYesButton = 0x7f0b003e;
			public const int hintprogressbar = 0x7f0b0003;
			public const int InboundButton = 0x7f0b004a;
			public const int info_text_1 = 0x7f0b0013;
			public const int ivMOTImgId = 0x7f0b0021;
			public const int ivMoveDown = 0x7f0b001d;
			public const int ivMoveUp = 0x7f0b001c;
			public const int journeyList = 0x7f0b003a;
			public const int journeyMapFragment = 0x7f0b002f;
			public const int journeyPartsList = 0x7f0b0039;
			public const int leaving_now = 0x7f0b0026;
			public const int list_arrivaltimes = 0x7f0b0062;
			public const int list_busstops = 0x7f0b0001;
			public const int list_disruptions = 0x7f0b005a;
			public const int list_favourites = 0x7f0b001a;
			public const int list_routes = 0x7f0b0048;
			public const int list_search_results = 0x7f0b0058;
			public const int menu_add_favourite = 0x7f0b0074;
			public const int mode_of_transports = 0x7f0b0029;
			public const int name = 0x7f0b000d;
			public const int nav_AboutPage = 0x7f0b007a;
			public const int nav_busstops = 0x7f0b0075;
			public const int nav_favourites = 0x7f0b0076;
			public const int nav_planjourney = 0x7f0b0077;
			public const int nav_settings = 0x7f0b0079;
			public const int nav_status = 0x7f0b0078;
			public const int nav_view = 0x7f0b000b;
			public const int new_features_rate = 0x7f0b0046;
			public const int OutboundButton = 0x7f0b004b;
			public const int pager = 0x7f0b006c;
			public const int progress = 0x7f0b0007;
			public const int progress_bar = 0x7f0b0008;
			public const int radioAddressSearch = 0x7f0b0034;
			public const int radioButtonNoAds = 0x7f0b0016;
			public const int radioButtonNonPersonalisedAds = 0x7f0b0015;
			public const int radioButtonPersonalisedAds = 0x7f0b0014;
			public const int radioStopSearch = 0x7f0b0033;
			public const int rate_fragment = 0x7f0b0009;
			public const int RateBtn = 0x7f0b0067;
			public const int recentJourneyList = 0x7f0b0030;
			public const int reload_button = 0x7f0b006d;
			public const int remove_ads = 0x7f0b0012;
			public const int reviewRelativeLayout = 0x7f0b003f;
			public const int reviewRelativeLayoutNoThanksButton = 0x7f0b0040;
			public const int reviewRelativeLayoutOkButton = 0x7f0b0041;
			public const int rootRelativeLayout = 0x7f0b003b;
			public const int RouteDirectionLinearLayout = 0x7f0b0049;
			public const int scheduleOptionsButton = 0x7f0b002d;
			public const int search_form = 0x7f0b0054;
			public const int search_panel = 0x7f0b004f;
			public const int search_types = 0x7f0b0050;
			public const int searchEditText = 0x7f0b0035;
			public const int searchResultList = 0x7f0b0038;
			public const int see_relevant_ads = 0x7f0b0011;
			public const int sliding_tabs = 0x7f0b006b;
			public const int stop_letter = 0x7f0b000c;
			public const int StopHeaderRelativeLayout = 0x7f0b005b;
			public const int swapDirectionImageButton = 0x7f0b002c;
			public const int swipe_container_arrivaltimes = 0x7f0b0061;
			public const int tabs = 0x7f0b0002;
			public const int text_buses = 0x7f0b005e;
			public const int text_busstop_letter = 0x7f0b005c;
			public const int text_busstop_name = 0x7f0b005d;
			public const int text_more_info = 0x7f0b005f;
			public const int text_search_type = 0x7f0b0055;
			public const int text_status_message = 0x7f0b004d;
			public const int textstatus = 0x7f0b0059;
			public const int textview_selectroutelabel = 0x7f0b0047;
			public const int toEditText = 0x7f0b002b;
			public const int toolbar = 0x7f0b0000;
			public const int towards = 0x7f0b000e;
			public const int transport_swiperefresh = 0x7f0b006e;
			public const int TransportStatusLists = 0x7f0b0065;
			public const int TransportStatusSwipeContainer = 0x7f0b0064;
			public const int travelOptionsButton = 0x7f0b002e;
			public const int txtDesc = 0x7f0b0025;
			public const int txtDestination = 0x7f0b0069;
			public const int txtDue = 0x7f0b006a;
			public const int txtDuration = 0x7f0b0023;
			public const int txtFrom = 0x7f0b0024;
			public const int txtLineName = 0x7f0b0072;
			public const int txtLineStatus = 0x7f0b0073;
			public const int txtMessage = 0x7f0b0018;
			public const int txtRoute = 0x7f0b0017;
			public const int txtStatus = 0x7f0b0037;
			public const int txtStatusDescription = 0x7f0b0070;
			public const int txtStatusReason = 0x7f0b0071;
			public const int txtStr = 0x7f0b0010;
			public const int txtTime = 0x7f0b0022;
			public const int txtToName = 0x7f0b0020;
			public const int txtToTime = 0x7f0b001f;
			public const int versionTextview = 0x7f0b0066;
			public const int weekend_expandable_list = 0x7f0b006f;
		}
		public partial class Layout
		{
			public const int activity_bus_route = 0x7f030000;
			public const int activity_bus_stop = 0x7f030001;
			public const int activity_main = 0x7f030002;
			public const int activity_transport_status = 0x7f030003;
			public const int bus_stop_list_child = 0x7f030004;
			public const int debug_dialog = 0x7f030005;
			public const int dialog_advert_settings = 0x7f030006;
			public const int DisruptionsListViewRow = 0x7f030007;
			public const int FavouritesPageFragment = 0x7f030008;
			public const int FavouritesRecyclerViewRow = 0x7f030009;
			public const int fragment_ad_banner = 0x7f03000a;
			public const int JourneyPartRecyclerViewFooter = 0x7f03000b;
			public const int JourneyPartRecyclerViewRow = 0x7f03000c;
			public const int journeyplanner_scheduleoptions = 0x7f03000d;
			public const int journeyplanner_traveloptions = 0x7f03000e;
			public const int JourneyPlannerPageFragment = 0x7f03000f;
			public const int JourneyPlannerPointSelectorPage = 0x7f030010;
			public const int JourneyPlannerRouteDetailsPage = 0x7f030011;
			public const int JourneyPlannerRoutesPage = 0x7f030012;
			public const int MoreRateFragment = 0x7f030013;
			public const int MOTListViewRow = 0x7f030014;
			public const int new_features = 0x7f030015;
			public const int PageBusRouteSelectionFragment = 0x7f030016;
			public const int PageBusStopsFragment = 0x7f030017;
			public const int PageStopDisruptionsFragment = 0x7f030018;
			public const int PageStopTimesFragment = 0x7f030019;
			public const int PageTransportStatusNowFragment = 0x7f03001a;
			public const int RoutesListViewRow = 0x7f03001b;
			public const int tab_about_app = 0x7f03001c;
			public const int TimesListViewRow = 0x7f03001d;
			public const int transport_status_fragment = 0x7f03001e;
			public const int transport_status_weekend = 0x7f03001f;
			public const int TransportStatusChildRow = 0x7f030020;
			public const int TransportStatusGroupRow = 0x7f030021;
		}
		public partial class Menu
		{
			public const int bus_stop_menu = 0x7f0a0000;
			public const int drawer_menu = 0x7f0a0001;
		}
		public partial class String
		{
			public const int admob_interstitial_id = 0x7f070003;
			public const int app_name = 0x7f070000;
			public const int buses_to = 0x7f070002;
			public const int TowardsFormatted = 0x7f070001;
			public const int transportStatus_title = 0x7f070004;
		}
		public partial class Style
		{
			public const int AppTheme_Dark = 0x7f090001;
			public const int AppTheme_Light = 0x7f090000;
			public const int TextAppearance_AppCompat_Medium = 0x7f090003;
			public const int TextAppearance_AppCompat_Title = 0x7f090002;
		}
		public partial class Xml
		{
			public const int Preferences_Main = 0x7f040000;
		}
	}
}

/*
 * Hosts two transport status tabs, now and weekend, in a ViewPager with a tab strip. Creating the
 * view hides the activity's shared progress bar and builds a new tab adapter, which creates its
 * own two tab fragments. The tab fragments show the bar again while they load. On resume, the
 * navigation drawer marks the status entry as current.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using BusesDue.Droid.Adapters;
using BusesDue.ViewModel;
using System;
using AndroidX.SwipeRefreshLayout.Widget;
using BusesDue.Droid.ViewModel;
using BusesDue.Droid.Common;
using BusesDue.DataModel;
using Google.Android.Material.Tabs;
using Android.Content;
using Google.Android.Material.Navigation;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using String = Java.Lang.String;

namespace BusesDue.Droid.Fragments
{
    public class TransportStatusFragment : Fragment
    {
        private ViewPager _pager;
        private TabsAdapter _adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Lets this fragment take part in the options menu; both menu overrides only defer to
            // the base class.
            HasOptionsMenu = true;
        }

        public static TransportStatusFragment NewInstance()
            => new TransportStatusFragment { Arguments = new Bundle() };

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var inflatedView = inflater.Inflate(Resource.Layout.transport_status_fragment, null);

            var progressBar = Activity.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            progressBar.Visibility = ViewStates.Gone;

            // Uses this fragment's child fragment manager, so the tab fragments are owned by this
            // fragment and go with its view.
            _adapter = new TabsAdapter(Activity, ChildFragmentManager);

            _pager = inflatedView.FindViewById<ViewPager>(Resource.Id.pager);
            var tabLayout = inflatedView.FindViewById<TabLayout>(Resource.Id.sliding_tabs);

            _pager.Adapter = _adapter;
            tabLayout.SetupWithViewPager(_pager);
            // Keeps up to two pages on either side of the current one alive. With two tabs, both
            // stay attached, so switching tabs does not recreate them.
            _pager.OffscreenPageLimit = 2;

            return inflatedView;
        }

        public override void OnResume()
        {
            var navigationView = Activity.FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView.SetCheckedItem(Resource.Id.nav_status);

            base.OnResume();
        }

        /// <summary>
        /// Tab titles come from a string array resource, and Count follows its length, while
        /// GetItem serves only positions 0 and 1. A third title would need a third case.
        /// </summary>
        class TabsAdapter : FragmentStatePagerAdapter
        {
            private string[] titles;
            /// <summary>
            /// Created once per adapter, so GetItem hands back the same instance for a position
            /// each time it is asked.
            /// </summary>
            readonly TransportStatusNowFragment _transportStatusNowFragment = TransportStatusNowFragment.NewInstance();
            readonly TransportStatusWeekenedFragment _transportStatusWeekendFragment = TransportStatusWeekenedFragment.NewInstance();

            public TabsAdapter(Context context, FragmentManager fm) : base(fm)
            {
                titles = context.Resources.GetTextArray(Resource.Array.Tabs);
            }

            public override int Count => titles.Length;

            public override ICharSequence GetPageTitleFormatted(int position)
            {
                return new String(titles[position]);
            }

            public override Fragment GetItem(int position)
            {
                switch (position)
                {
                    case 0:
                        return _transportStatusNowFragment;
                    case 1:
                        return _transportStatusWeekendFragment;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// PositionNone tells the pager that every page has changed, so a data-set change
            /// rebuilds all pages.
            /// </summary>
            public override int GetItemPosition(Java.Lang.Object frag)
            {
                return PositionNone;
            }
        }
    }
}

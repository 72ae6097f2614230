using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Preference;
using Google.Android.Material.Navigation;
using CalraLor.Library.Common;

namespace BusesDue.Droid.Fragments
{
    /// <summary>
    /// Settings screen; it also listens for preference changes so a theme change takes effect at
    /// once.
    /// </summary>
    public class SettingsPageFragment : PreferenceFragmentCompat, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        readonly IStorageHelper _storageService = ViewModel.ViewModelLocator._storageService;

        public static SettingsPageFragment NewInstance()
        {
            var frag = new SettingsPageFragment { Arguments = new Bundle() };
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Throws if the preference XML has no "GDPRSettings" key, since the result is used
            // without a null check. The preferences outlive the view, so a view made again first
            // takes off the handler that the last one attached.
            Preference GDPRSettingsPref = FindPreference("GDPRSettings");
            GDPRSettingsPref.PreferenceClick -= GDPRSettingsPref_PreferenceClick;
            GDPRSettingsPref.PreferenceClick += GDPRSettingsPref_PreferenceClick;

            return view;
        }

        private void GDPRSettingsPref_PreferenceClick(object sender, Preference.PreferenceClickEventArgs e)
        {
            Activity.ShowConsentForm();
        }

        public override void OnResume()
        {
            // Highlight the selected item has been done by NavigationView
            var navigationView = Activity.FindViewById<NavigationView>(Resource.Id.nav_view);
            // Marks the settings item in the drawer when returning here by Back, where the drawer
            // selection would otherwise stay on the previous page.
            navigationView.SetCheckedItem(Resource.Id.nav_settings);
            // Register for the SharedPreferences changed event while in the foreground
            AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Activity).RegisterOnSharedPreferenceChangeListener(this);
            base.OnResume();
        }

        public override void OnPause()
        {
            AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Activity).UnregisterOnSharedPreferenceChangeListener(this);
            base.OnPause();
        }

        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {

            SetPreferencesFromResource(Resource.Xml.Preferences_Main, rootKey);
        }

        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // Recreating the activity from its own intent reapplies the newly chosen theme; other
            // keys are ignored.
            if (key == "AppThemeSelected" && Activity != null)
            {
                Activity.Finish();
                Activity.StartActivity(Activity.Intent);
            }
        }
    }
}

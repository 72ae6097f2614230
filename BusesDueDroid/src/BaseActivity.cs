/*
 * Applies the light or dark theme saved in settings, or follows the system night mode, before the
 * activity is created.
 */
using AndroidX.AppCompat.App;
using Android.OS;
using BusesDue.Common;
using BusesDue.Droid.ViewModel;

namespace BusesDue.Droid
{
    public class BaseActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // SetTheme has to run before base.OnCreate so that views inflated later use the chosen
            // theme.
            var themeSelected = ViewModelLocator._storageService.LoadSetting<string>("AppThemeSelected");
            switch (themeSelected)
            {
                case AppThemeSelectedSetting.Light:
                    SetTheme(Resource.Style.AppTheme_Light);
                    break;
                case AppThemeSelectedSetting.Dark:
                    SetTheme(Resource.Style.AppTheme_Dark);
                    break;
                // A missing or unknown setting falls through to Automatic.
                default:
                case AppThemeSelectedSetting.Automatic:
                        // Masking with NightMask keeps only the night bits; only NightYes gives
                        // the dark theme, while NightNo or undefined gives light.
                        switch (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask)
                        {
                            case Android.Content.Res.UiMode.NightYes:
                                SetTheme(Resource.Style.AppTheme_Dark);
                                break;
                            default:
                                SetTheme(Resource.Style.AppTheme_Light);
                                break;
                        }
                    break;
            }

            base.OnCreate(savedInstanceState);
        }
    }
}

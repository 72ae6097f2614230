using Android.Widget;

namespace BusesDue.Droid.Common
{
    /// <summary>
    /// Fades buttons in and out over 200 ms.
    /// </summary>
    public static class ButtonExtension
    {
        /// <summary>
        /// Make the button visible, with animation 
        /// </summary>
        /// <param name="button"></param>
        public static void Show(this Button button)
        {
            button.Animate().Alpha(1f).SetDuration(200).Start();
            // Visibility is set at once, so the fade-in runs on a button that is already visible.
            button.Visibility = Android.Views.ViewStates.Visible;
        }

        /// <summary>
        /// Make the button invisible, with animation 
        /// </summary>
        /// <param name="button"></param>
        public static void Hide(this Button button)
        {
            // Invisible keeps the layout space; the view becomes hidden once the fade-out has run.
            button.Animate().Alpha(0.0f).SetDuration(200).WithEndAction(new Java.Lang.Runnable(() => button.Visibility = Android.Views.ViewStates.Invisible)).Start();
        }
    }
}

/*
 * Implements the alert service by showing short or long toasts at the top of the screen through
 * ToastHelper.
 */
using AndroidX.AppCompat.App;
using BusesDue.ServiceAgents;
using BusesDue.Droid.Common;
using Android.Widget;

namespace BusesDue.Droid.ServiceAgents
{
	public class AlertService : IAlertService
	{
		public void ShowToastShort(string message)
		{
			ToastHelper.ShowTop(message, ToastLength.Short);
		}
		public void ShowToastLong(string message)
		{
			ToastHelper.ShowTop(message, ToastLength.Long);
		}
	}
}

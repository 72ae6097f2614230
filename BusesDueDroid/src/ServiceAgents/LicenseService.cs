/*
 * Wraps the InAppBilling plugin for product lookup, purchase-state checks and purchases, alongside
 * a fake service that reports nothing purchased. Each billing method connects, does its work and
 * disconnects in a finally block, so the connection is closed even when an exception leaves the
 * method. Results reach callers in three ways: null when a product lookup fails, false when a
 * purchase is inactive or unreachable, and a callback for purchases. Analytics events are logged
 * along these paths. InAppPurchaseProductId holds the product ids that stored settings are
 * compared against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using BusesDue.Droid.Common;
using BusesDue.ServiceAgents;
using BusesDue.DataModel;
using CalraLor.Library.ServiceAgents;
using Plugin.InAppBilling;

namespace BusesDue.Droid.ServiceAgents
{
	public class FakeLicenseService : ILicenseService
	{
		public Task<List<InAppPurchase>> GetInAppPurchases()
		{
			// Always completes with an empty list, so the fake reports no purchases.
			return Task.Run(() => new List<InAppPurchase>());
		}

		public Task<bool> IsInAppPurchaseActive(string name)
		{
			return Task.Run(() => false);
		}

		public void PurchaseInAppPurchase(string name, Action<bool, string> callback)
		{
		}

		public Task<InAppPurchase> GetProduct(string productId)
		{
			throw new NotImplementedException();
		}
	}

	public class InAppPurchaseProductId
	{
		/// <summary>
		/// The fragments compare the saved AdSettings value with this string to decide whether ads
		/// are hidden.
		/// </summary>
		public const string NoAds = "NoAds";
		public const string JourneyPlanner = "JourneyPlanner";
	}

	public class LicenseService : ILicenseService
	{
		private readonly IAnalyticsService _analyticsService;
		public LicenseService(IAnalyticsService analyticsService)
		{
			_analyticsService = analyticsService;
		}

		public async Task<InAppPurchase> GetProduct(string productId)
		{
			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true);

				if (!connected)
				{
					// This early return still runs the finally block, so DisconnectAsync is called
					// even though the connection failed.
					return null;
				}

				var iaps = new List<InAppPurchase>();

				var items = await billing.GetProductInfoAsync(ItemType.InAppPurchase, productId);
				// The product whose id matches exactly is picked from what the store returned.
				var product = items.FirstOrDefault(i => i.ProductId == productId);

				if (product != null)
				{
					var iap = new InAppPurchase();
					iap.ProductId = product.ProductId;
					iap.Name = product.Name;
					iap.FormattedPrice = product.LocalizedPrice;

					return iap;
				}

				// When no matching product comes back, this exception is caught just below, so the
				// caller receives null.
				throw new NotImplementedException();
			}
			catch (Exception)
			{
				// Any failure, from connecting, querying or a missing product, gives null rather
				// than an exception.
				return null;
			}
			finally
			{
				await billing.DisconnectAsync();
			}

		}

		public Task<List<InAppPurchase>> GetInAppPurchases()
		{
			// Always completes with an empty list and never contacts the billing service.
			return Task.Run(() => new List<InAppPurchase>());
		}

		public async Task<bool> IsInAppPurchaseActive(string name)
		{
			var billing = CrossInAppBilling.Current;
			try
			{
				// With ConfigureAwait(false), the code after each await may resume on a
				// thread-pool thread instead of the caller's context.
				var connected = await billing.ConnectAsync(true).ConfigureAwait(false);

				if (!connected)
				{
					ToastHelper.ShowTop("Unable to connect to In App Purchase server", ToastLength.Long);
					_analyticsService.SendEvent("LicenseService", "IsInAppPurchaseActive", "Unable to connect to In App Purchase server", 0);
					return false;
				}

				//check purchases
				var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase).ConfigureAwait(false);

				// The match is exact and case-sensitive against the given id. No purchase record
				// means the product is inactive.
				var purchase = purchases.FirstOrDefault(x => x.ProductId == name);

				if (purchase == null)
				{
					return false;
				}

				_analyticsService.SendEvent("LicenseService", "IapStateNoAds", purchase.State.ToString(), 0);

				// Only Canceled and Failed count as inactive. Every other state the plugin reports
				// makes the method return true.
				var cancelledPurchases = purchase.State == PurchaseState.Canceled || purchase.State == PurchaseState.Failed;

				if (cancelledPurchases)
				{
					return false;
				}

				return true;
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				// For billing errors, the user sees a toast and an event is logged. Control then
				// continues past the finally block to return false.
				ToastHelper.ShowTop(purchaseEx.Message, ToastLength.Long);
				_analyticsService.SendEvent("LicenseService", "ExceptionIsInAppPurchaseActive", purchaseEx.PurchaseError.ToString(), 0);
			}
			catch (Exception ex)
			{
				_analyticsService.SendEvent("LicenseService", "EnexpectedExceptionPurchaseInAppPurchase", ex.ToString(), 0);
				throw ex;
			}
			finally
			{
				await billing.DisconnectAsync().ConfigureAwait(false);
			}

			return false;
		}

		public async void PurchaseInAppPurchase(string name, Action<bool, string> callback)
		{
			var billing = CrossInAppBilling.Current;
			try
			{
				var connected = await billing.ConnectAsync(true).ConfigureAwait(false);

				if (!connected)
				{
					// On this path the callback is never invoked; the toast is the only signal the
					// user gets.
					ToastHelper.ShowTop("Unable to connect to In App Purchase server", ToastLength.Long);
					_analyticsService.SendEvent("LicenseService", "PurchaseInAppPurchase", "UnableToConnect", 0);
					return;

				}

				//check purchases
				var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase).ConfigureAwait(false);

				var purchase = purchases.FirstOrDefault(x => x.ProductId == name);

				// An id that is already owned is reported as success without starting a new
				// purchase.
				if (purchase != null)
				{
					callback(true, $"IAP {name} already found");
					_analyticsService.SendEvent("LicenseService", "PurchaseInAppPurchase", $"{name}_alreadyFound", 0);
					return;
				}

				var purchaseResult = await billing.PurchaseAsync(name, ItemType.InAppPurchase, null).ConfigureAwait(false);

				// A null purchase result is reported through the callback as a failure, with a
				// message naming the product.
				if (purchaseResult == null)
				{
					callback(false, $"Purchase of {name} failed.");
					_analyticsService.SendEvent("LicenseService", "PurchaseInAppPurchase", $"{name}_notPurchased", 0);
					return;
				}

				var id = purchaseResult.Id;
				var token = purchaseResult.PurchaseToken;
				var state = purchaseResult.State;

				// The purchase is finalized by its transaction id before success is reported. This
				// keeps the success callback and the analytics event after store-side completion.
				var finalization = await billing.FinalizePurchaseAsync(new[] { purchaseResult.TransactionIdentifier });
				callback(true, null);
				_analyticsService.SendEvent("LicenseService", "PurchaseInAppPurchase", $"{name}_purchased", 0);
			}
			catch (InAppBillingPurchaseException purchaseEx)
			{
				// For billing exceptions, the plugin's message goes to the callback as the failure
				// text.
				callback(false, purchaseEx.Message);
				_analyticsService.SendEvent("LicenseService", "PurchaseExceptionPurchaseInAppPurchase", purchaseEx.PurchaseError.ToString(), 0);
			}
			catch (Exception ex)
			{
				_analyticsService.SendEvent("LicenseService", "EnexpectedExceptionPurchaseInAppPurchase", ex.ToString(), 0);
				throw ex;
			}
			finally
			{
				await billing.DisconnectAsync().ConfigureAwait(false);
			}
		}


		private static async Task DeleteNoAdsIAP(IEnumerable<InAppBillingPurchase> purchases)
		{
			// Matches only the lowercase id "noads" exactly, then consumes that purchase using its
			// id and token.
			var existing = purchases.FirstOrDefault(x => x.ProductId == "noads");

			if (existing != null)
			{
				await CrossInAppBilling.Current.ConsumePurchaseAsync(existing.Id, existing.PurchaseToken).ConfigureAwait(false);
			}
		}
	}
}

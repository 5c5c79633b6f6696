// Stand-in for the billing plug-in and app store: there is no store, so nothing is paid. A purchase
// fails as cancelled, a restore finds nothing (purchasesRestoredSignal with false, a frame later, as a
// store answers), the price shown is the one iap_config lists (else an empty string; amounts 0). Only
// a test may set BillingService.Paid: then a purchase answers PURCHASE and dispatches
// PurchasedIAPSignal with the result. Nothing in the program sets it.
using RSG;
using strange.extensions.signal.impl;
using UniRx;
using UnityEngine;

namespace TabTale
{
	public interface IBillingService
	{
		/// <summary>Dispatched when a restore ends; true only if something was restored.</summary>
		Signal<bool> purchasesRestoredSignal { get; }
		void RestorePurchases();
		IPromise<PurchaseIAPResult> PurchaseItem(string iapId);
		string GetLocalizedPriceString(string iapId);
		string GetISOCurrencySymbol(string iapId);
		double GetPriceInLocalCurrency(string iapId);
	}

	public enum PurchaseIAPResultType { PURCHASE, CANCEL }

	/// <summary>The store's record of the product a purchase was for.</summary>
	public class PurchasedItemData
	{
		public string id;
	}

	public class PurchaseIAPResult
	{
		public PurchaseIAPResultType result;
		public PurchasedItemData purchasedItem;
	}

	/// <summary>A paid purchase; the game binds it to its purchase command.</summary>
	public class PurchasedIAPSignal : Signal<PurchaseIAPResult> { }

	public class BillingService : IBillingService
	{
		[Inject] public PurchasedIAPSignal purchasedIAPSignal { get; set; }
		[Inject] public IAPConfigModel iapConfigModel { get; set; }

		/// <summary>Test switch: when true a purchase answers PURCHASE; false (unpaid) by default.</summary>
		public bool Paid { get; set; }

		public Signal<bool> purchasesRestoredSignal { get; } = new Signal<bool>();

		public void RestorePurchases()
		{
			Debug.Log("Restore purchases: no store, nothing restored");
			Observable.Timer(System.TimeSpan.Zero).Subscribe(_ => purchasesRestoredSignal.Dispatch(false));
		}

		/// <summary>Buys the IAP of that config id; the result names the product by the id the store knows it by.</summary>
		public IPromise<PurchaseIAPResult> PurchaseItem(string iapId)
		{
			var config = iapConfigModel.GetConfig(iapId);
			var result = new PurchaseIAPResult
			{
				result = Paid ? PurchaseIAPResultType.PURCHASE : PurchaseIAPResultType.CANCEL,
				purchasedItem = new PurchasedItemData { id = config != null && !string.IsNullOrEmpty(config.purchaseId) ? config.purchaseId : iapId }
			};
			Debug.Log("Purchase " + iapId + ": " + result.result);
			if (Paid) purchasedIAPSignal.Dispatch(result);
			return Promise<PurchaseIAPResult>.Resolved(result);
		}

		public string GetLocalizedPriceString(string iapId)
		{
			var config = iapConfigModel.GetConfig(iapId);
			return config != null ? config.price : string.Empty;
		}

		public string GetISOCurrencySymbol(string iapId) { return string.Empty; }

		public double GetPriceInLocalCurrency(string iapId) { return 0; }
	}
}

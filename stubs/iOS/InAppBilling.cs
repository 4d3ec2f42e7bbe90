// Plain stand-in of Plugin.InAppBilling for running EltaTo off-device: lists the store's products from InAppBillingProducts.json
// beside it, has no purchases, and a purchase does not complete unless a test's own call allows it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public enum ItemType { InAppPurchase, InAppPurchaseConsumable, Subscription }
	public enum PurchaseState { Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, PaymentPending, Unknown }
	public enum PurchaseError { BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, AppStoreUnavailable, PaymentNotAllowed, PaymentInvalid, InvalidProduct, ProductRequestFailed, RestoreFailed, ServiceUnavailable, AlreadyOwned, NotOwned }

	public class InAppBillingProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
		public long MicrosPrice { get; set; }
	}

	public class InAppBillingPurchase
	{
		public string Id { get; set; }
		public string ProductId { get; set; }
		public DateTime TransactionDateUtc { get; set; }
		public bool AutoRenewing { get; set; }
		public string PurchaseToken { get; set; }
		public PurchaseState State { get; set; }
	}

	public class InAppBillingPurchaseException : Exception
	{
		public InAppBillingPurchaseException(PurchaseError error, string message = null) : base(message ?? error.ToString()) { PurchaseError = error; }
		public PurchaseError PurchaseError { get; }
	}

	public interface IInAppBilling
	{
		Task<bool> ConnectAsync(bool enablePendingPurchases = true);
		Task DisconnectAsync();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null);
	}

	public static class CrossInAppBilling
	{
		public static IInAppBilling Current { get; } = new InAppBillingImplementation();

		/// <summary>For tests only: lets purchases complete (they then show in the history) or, with false, stop completing again.</summary>
		public static void CompletePurchases(bool complete) => ((InAppBillingImplementation)Current).Completes = complete;
	}

	class InAppBillingImplementation : IInAppBilling
	{
		readonly List<InAppBillingPurchase> _history = new List<InAppBillingPurchase>();
		List<InAppBillingProduct> _catalogue;
		internal bool Completes;

		List<InAppBillingProduct> Catalogue()
		{
			if (_catalogue != null)
				return _catalogue;
			var path = new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(CrossInAppBilling).Assembly.Location) }
				.Select(d => Path.Combine(d ?? "", "InAppBillingProducts.json")).FirstOrDefault(File.Exists);
			return _catalogue = path == null ? new List<InAppBillingProduct>() : JsonSerializer.Deserialize<List<InAppBillingProduct>>(File.ReadAllText(path));
		}

		public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);
		public Task DisconnectAsync() => Task.CompletedTask;

		/// <summary>The requested products the store sells, in the order asked; unknown ids are left out, as the App Store does.</summary>
		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
			Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Select(id => Catalogue().FirstOrDefault(p => p.ProductId == id)).Where(p => p != null).ToList());

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			lock (_history)
				return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_history.ToList());
		}

		/// <summary>Nobody pays here: the purchase does not complete and null comes back, unless a test allowed purchases.</summary>
		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
		{
			if (Catalogue().All(p => p.ProductId != productId))
				throw new InAppBillingPurchaseException(PurchaseError.InvalidProduct);
			if (!Completes)
				return Task.FromResult<InAppBillingPurchase>(null);
			var purchase = new InAppBillingPurchase
			{
				Id = Guid.NewGuid().ToString(),
				ProductId = productId,
				TransactionDateUtc = DateTime.UtcNow,
				AutoRenewing = itemType == ItemType.Subscription,
				PurchaseToken = Guid.NewGuid().ToString("N"),
				State = PurchaseState.Purchased
			};
			lock (_history)
				_history.Add(purchase);
			return Task.FromResult(purchase);
		}
	}
}

/*
 * Runs in-app purchases through Unity IAP. SetProducts builds the static product list, and the
 * optional offer, from JSON, then starts store initialization if no controller exists yet.
 * OnInitialized stores the controller and copies the store's currency and localized prices onto
 * matching products by SKU, then raises the loaded event. BuyProductID starts a purchase, and
 * ProcessPurchase finds the bought product by SKU and passes it to ShopServices as either a coin
 * purchase or an offer purchase. All state is static and shared by every instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using SimpleJSON;

public class IAPManager : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Both stay null until OnInitialized runs, and IsInitialized requires both to be set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	public static List<IAPProduct> products;
	public static IAPProduct offerProduct;
	public static PurchaseEventArgs lastProductBought;
	public static IAPProduct productToBuy;

	public static string kProductIDConsumable = "com.example.topstars.coins80";
	public static string kProductIDNonConsumable = "nonconsumable";
	public static string kProductIDSubscription = "subscription";

	/// <summary>
	/// Each entry needs numeric "id" and "packs" fields, because int.Parse throws on anything else.
	/// The "product" value is used as both SKUs, and "nombre" becomes the name.
	/// </summary>
	public void SetProducts(JSONNode productsRAW, JSONNode offer = null)
	{
		// The list is replaced on every call, so products from an earlier call are dropped.
		products = new List<IAPProduct>();
		for (int i = 0; i < productsRAW.Count; i++)
		{
			JSONNode node = productsRAW[i];
			products.Add(new IAPProduct(int.Parse(node["id"].Value), node["product"].Value, node["product"].Value, node["nombre"].Value, int.Parse(node["packs"].Value)));
		}

		// An offer is stored only when its type field parses to 3; otherwise any earlier offer
		// stays as it was.
		if (offer != null && int.Parse(offer["type"].Value) == 3)
		{
			offerProduct = new IAPProduct(int.Parse(offer["id"].Value), offer["product"].Value, offer["product"].Value, string.Empty, 0);
		}

		// Only the first load starts initialization here; a later call updates the lists but does
		// not register them with the store.
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			Debug.Log("Reinitialize Purchasing");
		}

		// A new builder registers the current product list and the offer, all as consumables.
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		if (products != null)
		{
			foreach (IAPProduct product in products)
			{
				builder.AddProduct(product.GetSKU(), ProductType.Consumable);
			}
		}

		if (offerProduct != null)
		{
			builder.AddProduct(offerProduct.GetSKU(), ProductType.Consumable);
		}

		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void UpdateProductsWithStoreData()
	{
	}

	/// <summary>
	/// Reinitializes the store only when the new offer's SKU differs from the current one. If the
	/// SKU matches, the call returns and the existing offer object, with its fetched price, is
	/// kept.
	/// </summary>
	public void RefreshOfferProduct(JSONNode offer)
	{
		string currentSKU = string.Empty;
		if (offerProduct != null)
		{
			currentSKU = offerProduct.GetSKU();
		}

		IAPProduct newOffer = new IAPProduct(int.Parse(offer["id"].Value), offer["product"].Value, offer["product"].Value, string.Empty, 0);
		if (currentSKU == newOffer.GetSKU())
			return;

		offerProduct = newOffer;
		InitializePurchasing();
	}

	/// <summary>
	/// Store metadata replaces the constructor's default price and currency on each product whose
	/// SKU equals the store-specific id.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		foreach (Product storeProduct in m_StoreController.products.all)
		{
			foreach (IAPProduct product in products)
			{
				if (product.GetSKU() == storeProduct.definition.storeSpecificId)
				{
					product.currency = storeProduct.metadata.isoCurrencyCode;
					product.price = (float)storeProduct.metadata.localizedPrice;
					product.localizedPriceString = storeProduct.metadata.localizedPriceString;
				}

				if (offerProduct != null && offerProduct.GetSKU() == storeProduct.definition.storeSpecificId)
				{
					offerProduct.currency = storeProduct.metadata.isoCurrencyCode;
					offerProduct.price = (float)storeProduct.metadata.localizedPrice;
					offerProduct.localizedPriceString = storeProduct.metadata.localizedPriceString;
				}
			}
		}

		EventManager.IAPLoadedFromStoreEvent();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Only SKUs found in the product list or the offer are forwarded to ShopServices. The method
	/// returns Complete in every case, so the store treats each transaction as finished.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		IAPProduct product = GetProductBySKU(args.purchasedProduct.definition.storeSpecificId);
		if (product != null)
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			lastProductBought = args;
			ShopServices shopServices = FindObjectOfType<ShopServices>();
			// The static flag set by ShopServices decides whether the payment is handled as coins
			// or as an offer.
			if (!ShopServices.lastPaymentIsOffer)
				shopServices.BuyCoinsRealMoney(args);
			else
				shopServices.BuyOfferRealMoney(args);
		}

		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Searches the regular products first and the offer last; returns null when neither matches.
	/// </summary>
	public static IAPProduct GetProductBySKU(string sku)
	{
		foreach (IAPProduct product in products)
		{
			if (product.GetSKU() == sku)
				return product;
		}

		if (offerProduct != null && sku == offerProduct.GetSKU())
			return offerProduct;

		return null;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}

public class IAPProduct
{
	private string androidSKU;
	private string iosSKU;
	public string name;
	public float price;
	public string currency;
	public int coinsAmount;
	public string localizedPriceString;
	public int bdId;

	public IAPProduct(int bdId, string androidSKU, string iosSKU, string name, int coinsAmount)
	{
		this.androidSKU = androidSKU;
		this.iosSKU = iosSKU;
		this.name = name;
		this.coinsAmount = coinsAmount;
		// Default price and currency, kept until OnInitialized copies store metadata for a
		// matching SKU.
		this.price = 10.99f;
		this.currency = "€";
		this.bdId = bdId;
	}

	public string GetSKU()
	{
		// Returns the Android SKU whatever the platform; SetProducts passes the same value for
		// both SKUs.
		return androidSKU;
	}
}

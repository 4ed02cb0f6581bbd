/*
 * Sends shop purchase requests to the server and applies the replies on the client. Each Buy
 * method posts a WWWForm through GetService and records what is being bought in private fields,
 * which its callback reads back, so only one purchase of each kind can be pending at a time.
 * Callbacks update the collection or grant box rewards, report analytics, reload shop data and the
 * user header from the reply, then call RefreshShop for a new listing. Real-money purchases take
 * two steps: a temporary-payment method gets a reference from the server and starts the store
 * purchase, and the receipt methods later post the receipt with that reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using GoogleAnalyticsV4;
using UnityEngine.Purchasing;
using TMPro;
using System;
using System.Globalization;

public class ShopServices : Services
{
	//Esta variable es para guardar el SKU de lo que se quiere comprar en la tienda
	private string productToBuySKU;

	//En caso de que salga mal el pago, se almacena la referencia para poder ver mas adelante si se recibio el cobro
	private string temporalPaymentReference;

	/// <summary>
	/// Box type sent to box-opening and analytics events by BuyBoxCB, BuyOfferCB and
	/// BuyOfferRealMoneyCB; it is set by BuyBox, BuyOffer and InsertTemporalPaymentOffer.
	/// </summary>
	private BoxType lastBoughtBoxType;

	//Para saber que producto se compro en caso de ser dinero
	private int lastCashBought;

	//Para saber que producto se compro y guardarlo para que no se muestre mas
	private int lastCardBought;
	private CardType lastCardBoughtType;
	/// <summary>
	/// Number of copies that BuyCardBulkCB credits to the collection; only BuyCardBulk sets it.
	/// </summary>
	private int lastCardBoughtAmount;

	/// <summary>
	/// Static and public; both temporary-payment methods set it to mark whether the pending store
	/// payment is an offer.
	/// </summary>
	public static bool lastPaymentIsOffer;

	/// <summary>
	/// Overwrites the shared instance, so with several Services subclasses in a scene, the one that
	/// wakes last holds it.
	/// </summary>
	private void Awake()
	{
		observer = new Dictionary<Events, List<ActionConditional>>();
		instance = this;
	}

	public void BuyCard(int cardID, CardRarity rarity, CardType type)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		//Apuntamos los datos que mandaremos por POST
		form.AddField("id", cardID);
		form.AddField("rarity", (int)rarity);
		form.AddField("type", (int)type);

		string controller = "Shop";
		string endpoint = "buyCard";

		// The callback carries no card data of its own and reads these fields, so calling BuyCard
		// or BuyCardBulk again before the reply arrives overwrites them.
		lastCardBought = cardID;
		lastCardBoughtType = type;

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyCardCB));
	}

	/// <summary>
	/// Credits one copy locally, then replaces the shop data and header from the reply. InitItems
	/// runs before getLastItem, so the card popup opens on the rebuilt last item, with bought set
	/// to true to play the purchase animation.
	/// </summary>
	public void BuyCardCB(JSONNode response)
	{
		CollectionManager col = FindObjectOfType<CollectionManager>();
		CardData newCard = null;
		int cardID = lastCardBought;

		CardType type = lastCardBoughtType;

		if (type == CardType.Player)
		{
			col.AddPlayerCardAmout(cardID, 1);
			newCard = col.GetPlayerById(cardID);
		}
		else
		{
			col.AddMagicCardAmout(cardID, 1);
			newCard = col.GetMagicById(cardID);
		}

		//Actualizamos los datos del lineups por si la carta fue pasada de rareza
		FindObjectOfType<LineUpManager>().RefreshLineup();

		ShopEventManager.CardBoughtEvent(newCard);

		ShopManager.SetShopData(response["Shop"]["shop"]);
		FindObjectOfType<ShopManager>().InitItems();
		User.UpdateHeaderData(response["Shop"]["userHeader"]);
		EventManager.UserInfoUpdatedEvent();

		FindObjectOfType<ShopManager>().getLastItem().GetComponent<ShopItem>().openPopUpCard(true);

		RefreshShop();
	}

	public void BuyCardBulk(int cardID, CardRarity rarity, CardType type, int amount)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		//Apuntamos los datos que mandaremos por POST
		form.AddField("id", cardID);
		form.AddField("rarity", (int)rarity);
		form.AddField("type", (int)type);

		string controller = "Shop";
		string endpoint = "buyAllCards";

		lastCardBought = cardID;
		lastCardBoughtType = type;
		lastCardBoughtAmount = amount;

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyCardBulkCB));
	}

	/// <summary>
	/// Same steps as BuyCardCB, except it credits lastCardBoughtAmount copies instead of one.
	/// </summary>
	public void BuyCardBulkCB(JSONNode response)
	{
		CollectionManager col = FindObjectOfType<CollectionManager>();
		CardData newCard = null;
		int cardID = lastCardBought;

		CardType type = lastCardBoughtType;

		if (type == CardType.Player)
		{
			col.AddPlayerCardAmout(cardID, lastCardBoughtAmount);
			newCard = col.GetPlayerById(cardID);
		}
		else
		{
			col.AddMagicCardAmout(cardID, lastCardBoughtAmount);
			newCard = col.GetMagicById(cardID);
		}

		//Actualizamos los datos del lineups por si la carta fue pasada de rareza
		FindObjectOfType<LineUpManager>().RefreshLineup();

		ShopEventManager.CardBoughtEvent(newCard);

		ShopManager.SetShopData(response["Shop"]["shop"]);
		FindObjectOfType<ShopManager>().InitItems();
		User.UpdateHeaderData(response["Shop"]["userHeader"]);
		EventManager.UserInfoUpdatedEvent();

		FindObjectOfType<ShopManager>().getLastItem().GetComponent<ShopItem>().openPopUpCard(true);

		RefreshShop();
	}

	/// <summary>
	/// The id goes into the form field 'type'; amount is kept only for the CashBoughtEvent after a
	/// successful reply.
	/// </summary>
	public void BuyCash(int id, int amount)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		//Apuntamos los datos que mandaremos por POST
		form.AddField("type", id);

		string controller = "Shop";
		string endpoint = "buyCash";

		lastCashBought = amount;

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyCashCB));
	}

	public void BuyCashCB(JSONNode response)
	{
		int status = int.Parse(response["status"]);

		// Only status 0 applies the purchase; any other status leaves the client unchanged.
		if (status == 0)
		{
			ShopEventManager.CashBoughtEvent(lastCashBought);
			EventManager.UserInfoUpdatedEvent();

			ShopManager.SetShopData(response["Shop"]["shop"]);
			FindObjectOfType<ShopManager>().InitItems();
			User.UpdateHeaderData(response["Shop"]["userHeader"]);
			EventManager.UserInfoUpdatedEvent();

			RefreshShop();
		}
	}

	public void BuyBox(int productID)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		//Apuntamos los datos que mandaremos por POST
		form.AddField("type", productID);

		string controller = "Shop";
		string endpoint = "buyBox";

		lastBoughtBoxType = (BoxType)productID;

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyBoxCB));
	}

	/// <summary>
	/// Posts an empty form, so only the server decides which offer is bought; bt is kept for the
	/// reward events.
	/// </summary>
	public void BuyOffer(BoxType bt)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		string controller = "Shop";
		string endpoint = "buyOffer";

		lastBoughtBoxType = bt;

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyOfferCB));
	}

	/// <summary>
	/// Posts the store receipt and price details together with the reference saved by
	/// InsertTemporalPaymentCallback, which ties this payment to its temporary record.
	/// </summary>
	public void BuyOfferRealMoney(PurchaseEventArgs args)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		//Apuntamos los datos que mandaremos por POST
		form.AddField("data", args.purchasedProduct.definition.storeSpecificId);
		form.AddField("receipt", args.purchasedProduct.receipt);

		form.AddField("pricing", args.purchasedProduct.metadata.localizedPriceString);
		form.AddField("localizedPrice", args.purchasedProduct.metadata.localizedPrice.ToString());
		form.AddField("currencyCode", args.purchasedProduct.metadata.isoCurrencyCode);
		form.AddField("transactionID", args.purchasedProduct.transactionID);

		form.AddField("referencia", temporalPaymentReference);

		string controller = "InAPPPurchases";
		string endpoint = "insertPagoOffer";

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyOfferRealMoneyCB));
	}

	/// <summary>
	/// Reads the purchase token from the receipt of IAPManager.lastProductBought, where the JSON is
	/// nested in strings: the receipt's Payload is parsed again, then its json field, and
	/// purchaseToken is read from that. Both callers call it inside their inner try, so a receipt
	/// without this layout only logs an error.
	/// </summary>
	private string GetReceipt()
	{
		string receipt = string.Empty;

		SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(IAPManager.lastProductBought.purchasedProduct.receipt);
		SimpleJSON.JSONNode infoPlayStore = SimpleJSON.JSONNode.Parse(node["Payload"]);
		SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(infoPlayStore["json"]);
		string purchaseToken = (string)json["purchaseToken"];

		receipt = purchaseToken;

		return receipt;
	}

	/// <summary>
	/// The header is updated before the try block, so a tracking failure cannot stop it.
	/// </summary>
	public void BuyOfferRealMoneyCB(JSONNode response)
	{
		User.UpdateHeaderData(response["InAPPPurchases"]["userHeader"]);
		EventManager.UserInfoUpdatedEvent();

		try
		{
			// Prices are parsed with the invariant culture, so '4.99' reads as 4.99 even when the
			// device locale uses a comma for decimals.
			AppsFlyerPRINOTRA.Purchased(float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), response["InAPPPurchases"]["currency"]);
			FacebookAnalyticsPRINOTRA.Purchased(float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), response["InAPPPurchases"]["currency"]);
			AnalyticShopEventManager.CoinsBoughtEvent(User.userDivision, User.userLevel);

			// A nested try keeps one failing Tellevik call from skipping the Google Analytics report
			// after it.
			try
			{
				Tellevik.TrackPurchase(float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), response["InAPPPurchases"]["currency"], response["InAPPPurchases"]["order_id"], response["InAPPPurchases"]["bundle"], GetReceipt(), Tellevik.PURCHASETYPE.CURRENCY);
			}
			catch (Exception e)
			{
				Debug.Log("Error tellevik: " + e.ToString());
			}

			GoogleAnalyticsPRINOTRA.ProductBought(IAPManager.lastProductBought.purchasedProduct.transactionID, response["InAPPPurchases"]["bundle"], float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), 1, response["InAPPPurchases"]["currency"]);
		}
		catch (Exception e)
		{
			CrashlyticsPRINOTRA crash = FindObjectOfType<CrashlyticsPRINOTRA>();
			if (crash != null)
			{
				crash.LogBackendError("Tracking payment", e.ToString());
			}
			Debug.LogError("Error tracking payment: " + e.ToString());
		}


		// Rewards come from content.boxContent; a null list skips granting and box events, but the
		// header and shop are still refreshed.
		List<RewardBase> rewardsGived = RewardHelper.BuildRewards(response["InAPPPurchases"]["content"]["boxContent"]);

		if (rewardsGived != null)
		{
			RewardHelper.ConsumeRewards(rewardsGived);


			//Vamos a mandar la informacion de recompensas para analytics
			int magics = RewardHelper.GetNumMagicCards(rewardsGived);
			int players = RewardHelper.GetNumPlayerCards(rewardsGived);
			int cash = RewardHelper.GetCashReward(rewardsGived);
			int coins = RewardHelper.GetCoinsReward(rewardsGived);

			BoxType box = lastBoughtBoxType;

			ShopEventManager.BoxBoughtEvent();
			EventManager.OpenBoxEvent(rewardsGived, box);

			AnalyticBoxesEventManager.BoxOpenedEvent("Shop", User.userDivision, User.userLevel,
				(int)box,
				coins,
				cash,
				players,
				magics,
				0);
		}

		// The header is read again, this time from the Shop node, after the InAPPPurchases header
		// read at the start.
		User.UpdateHeaderData(response["Shop"]["userHeader"]);
		FindObjectOfType<LineUpManager>().RefreshLineup();

		RefreshShop();
	}

	/// <summary>
	/// Grants the box rewards, fires box events with lastBoughtBoxType, then reloads shop and
	/// header data before RefreshShop.
	/// </summary>
	public void BuyBoxCB(JSONNode response)
	{
		List<RewardBase> rewards = RewardHelper.BuildRewards(response["Shop"]["content"]);

		RewardHelper.ConsumeRewards(rewards);


		//Vamos a mandar la informacion de recompensas para analytics
		int magics = RewardHelper.GetNumMagicCards(rewards);
		int players = RewardHelper.GetNumPlayerCards(rewards);
		int cash = RewardHelper.GetCashReward(rewards);
		int coins = RewardHelper.GetCoinsReward(rewards);

		BoxType box = lastBoughtBoxType;

		ShopEventManager.BoxBoughtEvent();
		EventManager.OpenBoxEvent(rewards, box);

		AnalyticBoxesEventManager.BoxOpenedEvent("Shop", User.userDivision, User.userLevel,
				(int)box,
				coins,
				cash,
				players,
				magics,
				0);

		ShopManager.SetShopData(response["Shop"]["shop"]);
		FindObjectOfType<ShopManager>().InitItems();

		User.UpdateHeaderData(response["Shop"]["userHeader"]);
		FindObjectOfType<LineUpManager>().RefreshLineup();

		RefreshShop();
	}

	public void BuyOfferCB(JSONNode response)
	{
		List<RewardBase> rewards = RewardHelper.BuildRewards(response["Shop"]["content"]);

		if (rewards != null)
		{
			RewardHelper.ConsumeRewards(rewards);

			//Vamos a mandar la informacion de recompensas para analytics
			int magics = RewardHelper.GetNumMagicCards(rewards);
			int players = RewardHelper.GetNumPlayerCards(rewards);
			int cash = RewardHelper.GetCashReward(rewards);
			int coins = RewardHelper.GetCoinsReward(rewards);

			BoxType box = lastBoughtBoxType;

			ShopEventManager.BoxBoughtEvent();
			EventManager.OpenBoxEvent(rewards, box);

			AnalyticBoxesEventManager.BoxOpenedEvent("Shop", User.userDivision, User.userLevel,
				(int)box,
				coins,
				cash,
				players,
				magics,
				0);
		}

		ShopManager.SetShopData(response["Shop"]["shop"]);
		FindObjectOfType<ShopManager>().InitItems();

		User.UpdateHeaderData(response["Shop"]["userHeader"]);

		FindObjectOfType<LineUpManager>().RefreshLineup();

		RefreshShop();
	}

	/// <summary>
	/// Fetches the user's shop listing; the purchase callbacks call it after applying the shop data
	/// from their own replies.
	/// </summary>
	public void RefreshShop()
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		string controller = "Shop";
		string endpoint = "getUserShop";

		GetService(controller, endpoint, form, new System.Action<JSONNode>(RefreshShopCB));
	}

	public void RefreshShopCB(JSONNode response)
	{
		// Here the shop node sits directly under Shop, while purchase replies nest it under
		// Shop.shop. The data is stored even with no ShopManager in the scene; the rebuild and the
		// refresh event need one.
		ShopManager.SetShopData(response["Shop"]);
		ShopManager m = FindObjectOfType<ShopManager>();
		if (m != null)
		{
			m.InitItems();
			ShopEventManager.ShopDidRefreshEvent();
		}
	}

	/// <summary>
	/// Same post as BuyOfferRealMoney, but to insertPago, with BuyCoinsRealMoneyCB handling the
	/// reply.
	/// </summary>
	public void BuyCoinsRealMoney(PurchaseEventArgs args)
	{
		//Abrimos el WWWForm
		WWWForm form = new WWWForm();

		//Apuntamos los datos que mandaremos por POST
		form.AddField("data", args.purchasedProduct.definition.storeSpecificId);
		form.AddField("receipt", args.purchasedProduct.receipt);

		form.AddField("pricing", args.purchasedProduct.metadata.localizedPriceString);
		form.AddField("localizedPrice", args.purchasedProduct.metadata.localizedPrice.ToString());
		form.AddField("currencyCode", args.purchasedProduct.metadata.isoCurrencyCode);
		form.AddField("transactionID", args.purchasedProduct.transactionID);

		form.AddField("referencia", temporalPaymentReference);

		string controller = "InAPPPurchases";
		string endpoint = "insertPago";

		GetService(controller, endpoint, form, new System.Action<JSONNode>(BuyCoinsRealMoneyCB));
	}

	/// <summary>
	/// Starts a real-money purchase: it saves the SKU and asks the server for a temporary payment,
	/// and the callback then opens the store purchase. The SKU is written into a JSON string, so
	/// 'coins_1' sends {"orderId":"coins_1"}.
	/// </summary>
	public void InsertTemporalPayment(string productID, bool isOffer = false)
    {
		lastPaymentIsOffer = isOffer;

		WWWForm form = new WWWForm();

		productToBuySKU = productID;

		string data = "{\"orderId\":\"" + productID + "\"}";

		//Apuntamos los datos que mandaremos por POST
		form.AddField("data", data);

		string controller = "InAPPPurchases";
		string endpoint = "insertTemp";

		GetService(controller, endpoint, form, new System.Action<JSONNode>(InsertTemporalPaymentCallback));
	}

	/// <summary>
	/// Offer variant: it also records the box type for the later reward events, with Amateur when
	/// none is given.
	/// </summary>
	public void InsertTemporalPaymentOffer(string productID, bool isOffer = false, BoxType box_id = BoxType.Amateur)
    {
		lastPaymentIsOffer = isOffer;
		lastBoughtBoxType = box_id;

		WWWForm form = new WWWForm();

		productToBuySKU = productID;

		string data = "{\"orderId\":\"" + productID + "\"}";

		//Apuntamos los datos que mandaremos por POST
		form.AddField("data", data);

		string controller = "InAPPPurchases";
		string endpoint = "insertTempOffer";

		GetService(controller, endpoint, form, new System.Action<JSONNode>(InsertTemporalPaymentCallback));
    }

	/// <summary>
	/// On a bad status it shows an error overlay and the store purchase never starts; otherwise it
	/// keeps the reference for the receipt post and buys the saved SKU.
	/// </summary>
	private void InsertTemporalPaymentCallback(JSONNode response)
    {
		if (!Services.IsCorrectStatus(response["status"].AsInt))
        {
			UIOverlayManager.CreateErrorOverlay(I18NDictionary.Get("error", "payment_error", null), null);
			return;
        }

		temporalPaymentReference = response["InAPPPurchases"]["referencia"].Value;

		FindObjectOfType<IAPManager>().BuyProductID(productToBuySKU);
	}

	public void BuyCoinsRealMoneyCB(JSONNode response)
	{
		User.UpdateHeaderData(response["InAPPPurchases"]["userHeader"]);
		EventManager.UserInfoUpdatedEvent();

		// Looked up outside the try; its coinsAmount is reported as the purchased quantity, so a
		// failed lookup only breaks the tracking block.
		IAPProduct product = IAPManager.GetProductBySKU(IAPManager.lastProductBought.purchasedProduct.definition.storeSpecificId);

		try
		{
			AppsFlyerPRINOTRA.Purchased(float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), response["InAPPPurchases"]["currency"]);
			FacebookAnalyticsPRINOTRA.Purchased(float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), response["InAPPPurchases"]["currency"]);
			AnalyticShopEventManager.CoinsBoughtEvent(User.userDivision, User.userLevel);

			// Nested for the same reason as in BuyOfferRealMoneyCB.
			try
			{
				Tellevik.TrackPurchase(float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), response["InAPPPurchases"]["currency"], response["InAPPPurchases"]["order_id"], response["InAPPPurchases"]["bundle"], GetReceipt(), Tellevik.PURCHASETYPE.CURRENCY);
			}
			catch (Exception e)
			{
				Debug.Log("Error tellevik: " + e.ToString());
			}

			GoogleAnalyticsPRINOTRA.ProductBought(IAPManager.lastProductBought.purchasedProduct.transactionID, response["InAPPPurchases"]["bundle"], float.Parse(response["InAPPPurchases"]["price"], CultureInfo.InvariantCulture), product.coinsAmount, response["InAPPPurchases"]["currency"]);
		}
		catch (Exception e)
		{
			CrashlyticsPRINOTRA crash = FindObjectOfType<CrashlyticsPRINOTRA>();
			if (crash != null)
			{
				crash.LogBackendError("Tracking payment", e.ToString());
			}
			Debug.LogError("Error tracking payment: " + e.ToString());
		}
	}
}

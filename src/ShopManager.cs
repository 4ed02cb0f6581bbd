/*
 * Runs the in-game shop screen. Static methods parse a server JSON payload into lists of card, box
 * and cash offers plus a refresh countdown, and the component fills UI grid slots from those lists
 * and from IAP products. Each popup loader records the chosen ShopItem in lastShopItem, and
 * BuyProduct or BuyProductBulk later read it to check the user's coins or cash before calling
 * ShopServices. A coroutine recomputes the countdown every second from the real time elapsed since
 * the data arrived, and asks for a refresh once it reaches zero. Seen-card tracking compares two
 * PlayerPrefs strings of card ids.
 */
using System;
using m4u;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SimpleJSON;

public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Last payload given to SetShopData; InitItems reads its "offer" node, so SetShopData must
	/// have run before InitItems.
	/// </summary>
	private static JSONNode data;

	/// <summary>
	/// Filled by SetPlayers, SetBoxes and SetCash, and read by grid child position in InitItems, so
	/// each list needs at least as many entries as its grid has children.
	/// </summary>
	public static List<PlayerPurchasable> players;
	public static List<BoxPurchasable> boxes;
	public static List<CashPurchasable> cash;

	public GameObject  freeCoinsHolder;

    public GameObject popUpBG;
	public GameObject popUpHolder;
	public GameObject detailedPopUpHolder;
	public GameObject boxPopUpHolder;
	public GameObject popUpPlayerInfo;

	public GameObject buyCash;
	public GameObject buyCoins;

	public GameObject NormalCardsGrid;
	public GameObject SundayCardsGrid;
	public GameObject BoxesGrid;
	public GameObject CashGrid;
	public GameObject CoinsGrid;

	public GameObject notEnoughResourcesPanel;
	public GameObject notEnoughResourcesSmallPanel;
	public TextMeshProUGUI notEnoughResourcesTitle;
	public TextMeshProUGUI notEnoughResourcesMessage;

	public Image popUpImage;
	public Image popUpIconCash;
	public TextMeshProUGUI popUpName;
	public TextMeshProUGUI popUpAmountCash;
	public TextMeshProUGUI popUpAmountCoin;
	public TextMeshProUGUI popUpPriceCash;
	public TextMeshProUGUI popUpPriceCoin;

	public Image popUpBoxImage;
	public TextMeshProUGUI popUpBoxName;
	public TextMeshProUGUI popUpBoxPrice;
	public TextMeshProUGUI popUpBoxDivision;
	public TextMeshProUGUI popUpBoxCashAmount;
	public TextMeshProUGUI popUpBoxCardsAmount;
	public TextMeshProUGUI popUpBoxAmountEpicCards;
	public TextMeshProUGUI popUpBoxAmountRareCards;
	public TextMeshProUGUI popUpBoxAmountLegendaryCards;
	public GameObject amoutLegendaryHolder;
	public GameObject amoutEpicHolder;
	public GameObject amoutRareHolder;
	public GameObject boxTitleHolder;
	public GameObject boxBuyBtn;
	public GameObject boxCancelBtn;

	bool isSunday = false;
	protected CollectionManager cm;

	public GameObject scrollContent;
	public Color[] colors;
	public Color notEnoughResourceColor;
	public Color notEnoughResourceShadowColor;
	public Color canBuyColor;
	public Color canBuyShadowColor;

	/// <summary>
	/// Item of the most recently opened popup; BuyProduct and BuyProductBulk act on it, so a popup
	/// loader must run before either buy call.
	/// </summary>
	ShopItem lastShopItem;
	/// <summary>
	/// Card of the last player or magic popup, handed to the player info popup by openPlayerInfo.
	/// </summary>
	CardData cd;

	/// <summary>
	/// Scale for the box image in the box popup; the cash and coin popups reset their image scale
	/// to one.
	/// </summary>
	Vector3 boxSize = new Vector3(0.5f, 0.6f, 1f);

	/// <summary>
	/// Seconds left until the shop refresh. timeLeftWhenCreated and timeWhenCreated snapshot the
	/// server value and realtimeSinceStartup in SetShopData, so the countdown is derived from
	/// elapsed real time rather than from counted ticks.
	/// </summary>
	static int timeLeft = 0;
	static int timeLeftWhenCreated;
	static float timeWhenCreated = 0;
	public TextMeshProUGUI timeLeftText;

	/// <summary>
	/// Holds the countdown coroutine so that only the first InitItems call on this instance starts
	/// it.
	/// </summary>
	IEnumerator routine;

	/// <summary>
	/// Set when a refresh is requested and cleared by SetShopData, so one RefreshShop request is
	/// sent per payload while the timer stays at or below zero.
	/// </summary>
	static bool refreshing = false;

	#region EVENT HANDLING

	/// <summary>
	/// Each subscription here is removed in OnDisable, so the handlers only fire while the shop
	/// object is active.
	/// </summary>
	void OnEnable()
	{
		if (!Config.freeCoinsShop)
		{
			freeCoinsHolder.SetActive(false);
		}
		EventManager.SectionLoaded += OnSectionLoaded;
		EventManager.BuyCash += OnBuyCash;
		EventManager.IAPLoadedFromStore += OnIAPDidLoad;
		LineUpEventManager.ImproveCardDidFinish += OnImproveCardDidFinish;
		LineUpEventManager.CardReceivedDidFinish += OnReceivedCard;
	}

	void OnDisable()
	{
		EventManager.SectionLoaded -= OnSectionLoaded;
		EventManager.BuyCash -= OnBuyCash;
		EventManager.IAPLoadedFromStore -= OnIAPDidLoad;
		LineUpEventManager.ImproveCardDidFinish -= OnImproveCardDidFinish;
		LineUpEventManager.CardReceivedDidFinish -= OnReceivedCard;
	}
		
	void OnSectionLoaded(MenuSection a)
	{
		CloseAllPopUps();
	}

	/// <summary>
	/// Writes the current ids in the same comma-terminated form that SetPlayers stores under
	/// "players_shop", e.g. ids 4 and 9 give "4,9,". After this call IsNewItemsInShop is false
	/// until a payload with a different id list arrives.
	/// </summary>
	public static void SetSeenCards()
	{
		string result = string.Empty;
		foreach (PlayerPurchasable p in players)
		{
			result += p.id + ",";
		}
		PlayerPrefs.SetString("players_shop_seen", result);
	}

	public static bool IsNewItemsInShop()
	{
		return PlayerPrefs.GetString("players_shop_seen") != PlayerPrefs.GetString("players_shop");
	}
		
	/// <summary>
	/// Popups are closed before the scroll so the cash area isn't hidden behind one.
	/// </summary>
	public void OnBuyCash()
	{
		CloseAllPopUps();
		StartCoroutine(MoveToCash());
	}

	/// <summary>
	/// Rebuilds every grid after a card upgrade or a received card so the card slots reflect the
	/// changed collection.
	/// </summary>
	void OnImproveCardDidFinish(CardData cd, int exp)
	{
 		InitItems();
	}

	void OnReceivedCard(CardData cd)
	{
		InitItems();
	}

	#endregion

	/// <summary>
	/// A null payload is ignored, keeping the previous lists and timer. The lists are rebuilt
	/// before ShopDataSetEvent is raised, so listeners see the new data; if "timer" fails to parse,
	/// the lists are already replaced but the timer and event are skipped.
	/// </summary>
	public static void SetShopData(JSONNode rawData)
	{
		if (rawData != null)
		{
			refreshing = false;
			data = rawData;
			SetBoxes(data["boxes"]);
			SetPlayers(data["cards"]);
			SetCash(data["cash"]);
			timeLeft = int.Parse(data["timer"]);
			timeLeftWhenCreated = timeLeft;
			timeWhenCreated = Time.realtimeSinceStartup;
			ShopEventManager.ShopDataSetEvent(timeLeft);
		}
	}

	/// <summary>
	/// Runs for the component's lifetime: once per second it recomputes and shows the countdown,
	/// and at zero or below it finds ShopServices and requests a refresh unless one is already
	/// pending.
	/// </summary>
	IEnumerator UpdateTimeoutsRoutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);

			SubstractOneSecondToShopTimer();
			UpdateTimer();

			if (!refreshing && timeLeft <= 0)
			{
				refreshing = true;
				FindObjectOfType<ShopServices>().RefreshShop();
			}
		}
	}

	void SubstractOneSecondToShopTimer()
	{
		// Example: a timer of 3600 received at realtime 100.0 gives 3600 - (int)150.7 = 3450 at
		// realtime 250.7. Since each call recomputes from the snapshot, late or skipped ticks
		// cause no drift.
		timeLeft = timeLeftWhenCreated - (int)(Time.realtimeSinceStartup - timeWhenCreated);
	}
		
	IEnumerator MoveToCash()
	{
        // When another section is current, it waits half a second before touching the scroll view.
        if (SectionManager.currentSection as ShopSection == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

		ScrollRect aux = scrollContent.transform.parent.GetComponent<ScrollRect>();

		if (aux.verticalNormalizedPosition > 0.2)
		{
			HomeEventManager.SwipeEvent();
		}
		// The upward push grows with the current position: at 0.5 the vertical velocity is 20 *
		// 0.5 * 60 = 600, and at the bottom (0) it is zero.
		aux.velocity = new Vector2(0, 20 * aux.verticalNormalizedPosition * 60);

		yield return null;
	}


	// Se inician las monedas de la tienda, segun los datos puestos por IAP
	void OnIAPDidLoad()
	{
		// Product bdId selects the coins grid child at bdId - 1, so id 1 fills the first slot. An
		// out-of-range id throws, the outer catch logs it, and later products stay unset; a
		// failure in the offer button is caught separately so it cannot abort the loop.
		try
		{
			ShopItem shopCoinsItem;
			foreach(IAPProduct product in IAPManager.products)
			{
				shopCoinsItem = CoinsGrid.transform.GetChild(product.bdId-1).GetComponent<ShopItem>();
				shopCoinsItem.InitCoinsPurchasable(product);
			}
			if (IAPManager.offerProduct != null)
			{
				try
				{
					FindObjectOfType<OfferManager>().SetBuyButton();
				}
				catch (System.Exception e)
				{
					Debug.LogError("Error setting shop button: " + e);
				}
			}
			else
			{
				Debug.Log("Offer is null");
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	/// <summary>
	/// Awake has already set cm by now, which InitItems needs for card lookups.
	/// </summary>
	void Start()
	{

		if (isSunday)
		{
			NormalCardsGrid.SetActive(false);
			SundayCardsGrid.SetActive(true);
		}
		else
		{
			NormalCardsGrid.SetActive(true);
			SundayCardsGrid.SetActive(false);
		}
			
		InitItems();
	}
		
	void Awake()
	{
		cm = FindObjectOfType<CollectionManager>();
	}
		

	void SetPriceLabelRed(TextMeshProUGUI t)
	{
		t.color = notEnoughResourceColor;
	}

	void SetPriceLabelCanBuy(TextMeshProUGUI t)
	{
		t.color = canBuyColor;
	}
		
	/// <summary>
	/// Each entry is parsed in its own try, so a malformed entry is logged and skipped while the
	/// rest are kept. Only ids of entries that were added go into "players_shop", matching what
	/// SetSeenCards later writes from the same list. A nonzero item_blocked becomes true.
	/// </summary>
	public static void SetPlayers(JSONNode data)
	{
		players = new List<PlayerPurchasable>();
		string result = string.Empty;
		for (int i = 0; i < data.Count; i++)
		{
			try
            {
				players.Add(new PlayerPurchasable(int.Parse(data[i]["id"]), int.Parse(data[i]["price"]), 
					(CardType)int.Parse(data[i]["type"]), int.Parse(data[i]["max_cards"]), int.Parse(data[i]["max_cards_price"]),
					Convert.ToBoolean(int.Parse(data[i]["item_blocked"]))));
				result += data[i]["id"] + ",";
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error parsing players on shop: " + e);
            }
		}
		PlayerPrefs.SetString("players_shop", result);
	}

	/// <summary>
	/// Each box gets a rarity-to-minimum map. TryParse leaves 0 when a min field is missing or
	/// malformed, so that rarity counts as zero. The cash range is text such as "100 - 500", the
	/// box type comes from the id, and the division is User.userDivision at parse time. Translater
	/// may alter b through ref before it is wrapped.
	/// </summary>
	public static void SetBoxes(JSONNode boxData)
	{
		boxes = new List<BoxPurchasable>();
		Dictionary<CardRarity, int> cardPrizes = null;
		int val_epic;
		int val_rare;
		int val_legend = 0;
		for(int i = 0; i < boxData.Count; i++)
		{
			cardPrizes = new Dictionary<CardRarity, int>();
			val_rare = 0;
			val_epic = 0;
			int.TryParse (boxData[i]["min_rare"], out val_rare);
			int.TryParse (boxData[i]["min_epic"], out val_epic);
			int.TryParse (boxData[i]["min_legend"], out val_legend);

			cardPrizes.Add(CardRarity.Rare, val_rare);
			cardPrizes.Add(CardRarity.Epic, val_epic);
			cardPrizes.Add(CardRarity.Legendary, val_legend);

			BoxData b = new BoxData
				(boxData [i] ["name"], 
					User.userDivision, 
					int.Parse(boxData [i] ["cost"]), 
					(BoxType)int.Parse(boxData [i] ["id"]), 
					int.Parse(boxData [i] ["num_cards"]), 
					(string)boxData [i] ["cash_min"] + " - " + (string)boxData [i] ["cash_max"], 
					cardPrizes
				);
			Translater.TranslateBox(ref b);

			boxes.Add(new BoxPurchasable(b));
		}
	}

	/// <summary>
	/// Unlike SetPlayers there is no try here, so a malformed entry throws and leaves the list
	/// filled only up to that point.
	/// </summary>
	public static void SetCash(JSONNode cashData)
	{
		cash = new List<CashPurchasable>();
		for(int i = 0; i < cashData.Count; i++)
		{
			cash.Add(new CashPurchasable(int.Parse(cashData[i]["id"]), (string)cashData[i]["name"], int.Parse(cashData[i]["cash"]), int.Parse(cashData[i]["cost"])));
		}
	}

	/// <summary>
	/// Slots are matched by index: child i of each grid gets cash[i], boxes[i] or players[i]. A
	/// card's type picks GetPlayerById or GetMagicById and the flag passed to InitCard. With
	/// CashGrid null, grid filling is skipped but the offer setup and ShopLoadedEvent still run.
	/// </summary>
	public void InitItems()
	{
		if (CashGrid != null)
		{
			if (routine == null)
            {
				routine = UpdateTimeoutsRoutine();
				StartCoroutine(routine);
			}
			ShopItem shopCashItem;
			for (int i = 0; i < CashGrid.transform.childCount; i++)
			{
				shopCashItem = CashGrid.transform.GetChild(i).GetComponent<ShopItem>();
				shopCashItem.InitCashPurchasable(cash[i]);
			}

			ShopItem shopCoinsItem;
			try
			{
				// Uses the same bdId - 1 slot mapping as OnIAPDidLoad; an out-of-range id ends the
				// loop and is logged.
				foreach(IAPProduct product in IAPManager.products)
				{
					shopCoinsItem = CoinsGrid.transform.GetChild(product.bdId-1).GetComponent<ShopItem>();
					shopCoinsItem.InitCoinsPurchasable(product);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("Too many IAP products received from backend! " + e);
			}
				

			for (int i = 0; i < BoxesGrid.transform.childCount; i++)
			{
				BoxesGrid.transform.GetChild(i).GetComponent<ShopItem>().InitBox(boxes[i].data);
			}

			if(isSunday)
			{
				for (int i = 0; i < SundayCardsGrid.transform.childCount; i++)
				{
					if(players[i].type == CardType.Player)
					{
						SundayCardsGrid.transform.GetChild(i).GetComponent<ShopItem>().InitCard(players[i]
						, cm.GetPlayerById(players[i].id), true);
					}
					else
					{
						SundayCardsGrid.transform.GetChild(i).GetComponent<ShopItem>().InitCard(players[i]
						, cm.GetMagicById(players[i].id), false);
					}
				}
			}
			else
			{
				for (int i = 0; i < NormalCardsGrid.transform.childCount; i++)
				{
					if(players[i].type == CardType.Player)
					{
						NormalCardsGrid.transform.GetChild(i).GetComponent<ShopItem>().InitCard(players[i]
						, cm.GetPlayerById(players[i].id), true);
					}
					else
					{
						NormalCardsGrid.transform.GetChild(i).GetComponent<ShopItem>().InitCard(players[i]
						, cm.GetMagicById(players[i].id), false);
					}
				}
			}
		}
		// Reads the offer node from the static payload, so this fails if no shop data has been
		// set.
		FindObjectOfType<OfferManager>().Init(data["offer"]);

		HomeEventManager.ShopLoadedEvent();
	}

	/// <summary>
	/// Texts and sprites are copied from the tapped item's own labels. Cash is priced in coins, so
	/// the price turns red when cashData.price exceeds User.coins, the same test BuyProduct
	/// applies.
	/// </summary>
	public void LoadPopUpCash(ShopItem item, TextMeshProUGUI name, TextMeshProUGUI amount, TextMeshProUGUI price, Image image, Image icon)
	{
		buyCash.SetActive(true);
		popUpHolder.SetActive(true);
		detailedPopUpHolder.SetActive(false);
		boxPopUpHolder.SetActive(false);
		popUpName.gameObject.SetActive(true);
		popUpImage.gameObject.SetActive(true);
		popUpBG.SetActive(true);
		popUpAmountCash.gameObject.SetActive(true);
		buyCoins.SetActive(false);
		popUpImage.sprite = image.sprite;
		popUpImage.transform.localScale = Vector3.one;
		popUpIconCash.sprite = icon.sprite;
		popUpName.text = name.text;


		popUpAmountCash.text = amount.text;
		popUpPriceCash.text = price.text;

		if (item.cashData.price > User.coins)
		{
			SetPriceLabelRed(popUpPriceCash);
		}
		else
		{
			SetPriceLabelCanBuy(popUpPriceCash);
		}

		lastShopItem = item;
	}

    /// <summary>
    /// An offer popup hides the title, buy and cancel buttons and shows the given division instead
    /// of the user's. When the legendary minimum is above zero only the legendary count is shown;
    /// otherwise the epic and rare counts are shown.
    /// </summary>
    public void LoadPopUpBox(ShopItem item, BoxData bd, Sprite image, Image icon, bool isOfferPopUp = false, int division = -1)
    {
		boxTitleHolder.SetActive(!isOfferPopUp);
		boxBuyBtn.SetActive(!isOfferPopUp);
		boxCancelBtn.SetActive(!isOfferPopUp);

		popUpBG.SetActive(true);
		popUpHolder.SetActive(false);
		detailedPopUpHolder.SetActive(false);
		boxPopUpHolder.SetActive(true);
		buyCash.SetActive(false);
		popUpName.gameObject.SetActive(false);
		popUpImage.gameObject.SetActive(false);
		buyCoins.SetActive(false);
		popUpAmountCash.gameObject.SetActive(false);
		popUpBoxImage.sprite = image;
		popUpBoxImage.transform.localScale = boxSize; 
		popUpBoxName.text = bd.name;
		popUpBoxPrice.text = bd.coinsPrice.ToString();
		if (bd.coinsPrice > User.coins)
		{
			SetPriceLabelRed(popUpBoxPrice);
		}
		else
		{
			SetPriceLabelCanBuy(popUpBoxPrice);
		}

		if(!isOfferPopUp)
		{
			popUpBoxDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + User.userDivision;
		}
		else
		{
			popUpBoxDivision.text = I18NDictionary.Get("info", "user_division", "Division") + " " + division;
		}
		popUpBoxCashAmount.text = bd.possibleCashPrize;
		popUpBoxCardsAmount.text = "x" + bd.totalCards;

		if (bd.GetPossibleCardPrizeByRarity (CardRarity.Legendary) <= 0) 
		{
			amoutLegendaryHolder.SetActive (false);
			amoutEpicHolder.SetActive (true);
			amoutRareHolder.SetActive (true);

			popUpBoxAmountEpicCards.text = "x"+bd.GetPossibleCardPrizeByRarity (CardRarity.Epic);
			popUpBoxAmountRareCards.text = "x"+bd.GetPossibleCardPrizeByRarity (CardRarity.Rare);
		} 
		else 
		{
			amoutLegendaryHolder.SetActive (true);
			amoutEpicHolder.SetActive (false);
			amoutRareHolder.SetActive (false);
			popUpBoxAmountLegendaryCards.text = "x"+bd.GetPossibleCardPrizeByRarity (CardRarity.Legendary);	
		}

		
		lastShopItem = item;
    }

	/// <summary>
	/// The coin texts are copied from the item's labels with no affordability colouring.
	/// </summary>
	public void LoadPopUpCoin(ShopItem item, Text name, Text amount, Text price, Image image)
	{
		popUpBG.SetActive(true);
		popUpHolder.SetActive(true);
		detailedPopUpHolder.SetActive(false);
		boxPopUpHolder.SetActive(false);
		popUpName.gameObject.SetActive(true);
		popUpImage.gameObject.SetActive(true);
		buyCoins.SetActive(true);
		buyCash.SetActive(false);
		popUpImage.sprite = image.sprite;
		popUpImage.transform.localScale = Vector3.one;
		popUpName.text = name.text;
		popUpAmountCoin.text = amount.text;
		popUpPriceCoin.text = price.text;

		lastShopItem = item;

	}

    /// <summary>
    /// Stores cd for openPlayerInfo and hands the details to DetailedShopPopupScript on the
    /// detailed popup holder.
    /// </summary>
    public void LoadPopUpMagic(ShopItem item, CardData cd, TextMeshProUGUI price, Image icon, int max_card, int max_card_price, bool bought = false)
    {
		this.cd = cd;
		popUpHolder.SetActive(false);
		boxPopUpHolder.SetActive(false);
		buyCash.SetActive(false);
		buyCoins.SetActive(false);
		popUpName.gameObject.SetActive(false);
		popUpImage.gameObject.SetActive(false);
		popUpBG.SetActive(true);
		detailedPopUpHolder.SetActive(true);
		detailedPopUpHolder.GetComponent<DetailedShopPopupScript>().LoadPopUpMagic(item, cd, price, icon, max_card, max_card_price, bought);
		lastShopItem = item;

    }
		
	/// <summary>
	/// Boxes and cash are checked against User.coins, cards against User.cash; a shortfall opens
	/// the not-enough panel with text for the right currency. Box and cash purchases close the
	/// popup, while a card purchase leaves it open. cd.isPlayer picks the card type sent to
	/// ShopServices.
	/// </summary>
	public void BuyProduct()
	{
		ShopServices shopScript = FindObjectOfType<ShopServices>();
		switch (lastShopItem.typeItem)
		{

			case ShopItemType.Box:
			{
				if (User.coins >= lastShopItem.bd.coinsPrice)
				{
					shopScript.BuyBox((int)lastShopItem.bd.type);
					HomeEventManager.ButtonBuyEvent();
					AnalyticShopEventManager.BoxBoughtEvent(User.userDivision, User.userLevel, (int)lastShopItem.bd.type, lastShopItem.bd.coinsPrice);
					closePopUp();
				}
				else
				{
					OpenNotEnoughResources(true);
				}
				break;
			}
			case ShopItemType.Cash:
			{
				if (User.coins >= lastShopItem.cashData.price)
				{
					shopScript.BuyCash(lastShopItem.cashData.id, lastShopItem.cashData.amount);
					HomeEventManager.ButtonBuyEvent();
					AnalyticShopEventManager.CashBoughtEvent(User.userDivision, User.userLevel, lastShopItem.cashData.price, lastShopItem.cashData.amount);
					closePopUp();
				}
				else
				{
					OpenNotEnoughResources(true);
				}
				break;

			}
			case ShopItemType.Coins:
			{
				break;
			}
			case ShopItemType.Card:
			{
				if (User.cash >= lastShopItem.playerPur.price)
				{
					HomeEventManager.ButtonBuyEvent();

					if (lastShopItem.cd.isPlayer)
					{
						shopScript.BuyCard(lastShopItem.cd.id, lastShopItem.cd.rarity, CardType.Player);
						AnalyticShopEventManager.CardPlayerBoughtEvent(User.userDivision, User.userLevel, lastShopItem.playerPur.price, 0);
					}
					else
					{
						shopScript.BuyCard(lastShopItem.cd.id, lastShopItem.cd.rarity, CardType.Magic);
						AnalyticShopEventManager.CardSkillBoughtEvent(User.userDivision, User.userLevel, lastShopItem.playerPur.price, 0);
					}
				}
				else
				{
					OpenNotEnoughResources(false);
				}
				break;
			}

			default:
				break;
		}
	}

	/// <summary>
	/// Only card items are handled: max_cards_price is checked against User.cash and max_cards
	/// copies are requested in one call.
	/// </summary>
	public void BuyProductBulk()
	{
		ShopServices shopScript = FindObjectOfType<ShopServices>();
		switch (lastShopItem.typeItem)
		{
			case ShopItemType.Card:
			{
				if (User.cash >= lastShopItem.playerPur.max_cards_price)
				{
					if (lastShopItem.cd.isPlayer)
					{
						shopScript.BuyCardBulk(lastShopItem.cd.id, lastShopItem.cd.rarity, CardType.Player, lastShopItem.playerPur.max_cards);
						AnalyticShopEventManager.CardPlayerBoughtBulkEvent(User.userDivision, User.userLevel, lastShopItem.playerPur.max_cards_price, lastShopItem.playerPur.max_cards);
					}
					else
					{
						shopScript.BuyCardBulk(lastShopItem.cd.id, lastShopItem.cd.rarity, CardType.Magic, lastShopItem.playerPur.max_cards);
						AnalyticShopEventManager.CardSkillBoughtBulkEvent(User.userDivision, User.userLevel, lastShopItem.playerPur.max_cards_price, lastShopItem.playerPur.max_cards);
					}
				}
				else
				{
					OpenNotEnoughResources(false);
				}
				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// isCoins picks the coins or cash wording; each lookup passes an English fallback to
	/// I18NDictionary.Get.
	/// </summary>
	public void OpenNotEnoughResources(bool isCoins = true)
	{
		notEnoughResourcesPanel.SetActive(true);
		HomeEventManager.ButtonErrorEvent();
		if (isCoins)
		{
			notEnoughResourcesTitle.text = I18NDictionary.Get("shops", "not_enough_coins", "Not enough coins");
			notEnoughResourcesMessage.text = I18NDictionary.Get("shops", "not_enough_coins_go_shop", "Not enough coins. Do you want to go to the shop and buy more?");
		}
		else
		{
			notEnoughResourcesTitle.text = I18NDictionary.Get("shops", "not_enough_cash", "Not enough cash");
			notEnoughResourcesMessage.text = I18NDictionary.Get("shops", "not_enough_cash_go_shop", "Not enough cash. Do you want to go to the shop and buy some more?");
		}
	}

	public void CloseNotEnoughResources()
	{
		notEnoughResourcesPanel.SetActive(false);
	}


	public void LoadPopUpPlayer(ShopItem item, CardData cd, TextMeshProUGUI price, Image icon, int max_card, int max_card_price, bool bought = false)
	{
		this.cd = cd;
		popUpHolder.SetActive(false);
		boxPopUpHolder.SetActive(false);
		buyCash.SetActive(false);
		buyCoins.SetActive(false);
		popUpName.gameObject.SetActive(false);
		popUpImage.gameObject.SetActive(false);
		popUpBG.SetActive(true);
		detailedPopUpHolder.SetActive(true);
		detailedPopUpHolder.GetComponent<DetailedShopPopupScript>().LoadPopUpPlayer(item, cd, price, icon, max_card, max_card_price, bought);
		lastShopItem = item;
	}
		
	/// <summary>
	/// With the player info popup open, only that popup closes and the one below stays; a second
	/// call then hides the background. Section swiping is re-enabled either way.
	/// </summary>
	public void closePopUp()
	{
		SectionManager.canSwipeSection = true;
		if (popUpPlayerInfo.GetActive())
		{
			popUpPlayerInfo.SetActive(false);
		}
		else
		{
			popUpBG.SetActive(false);
		}
	}

	/// <summary>
	/// Closes the player info popup or the background through closePopUp, then hides every popup
	/// holder.
	/// </summary>
	public void CloseAllPopUps()
	{
		notEnoughResourcesPanel.SetActive(false);
		closePopUp();
		popUpHolder.SetActive(false);
		detailedPopUpHolder.SetActive(false);
		boxPopUpHolder.SetActive(false);
	}

	public void closeLastPopUp()
	{
		closePopUp();
	}

	public void openPlayerInfo () 
	{
		popUpPlayerInfo.GetComponent<PopUpPlayerShop>().Init(cd);
		popUpPlayerInfo.SetActive(true);
	}


	void Update()
	{
	}

	/// <summary>
	/// Parts that are zero are left out: 3725 seconds gives "1h 2m 5s" with the fallback units,
	/// 3600 gives "1h ", and 0 gives an empty string. TimeSpan.Hours excludes whole days, so a
	/// value over 24 hours shows only the remainder.
	/// </summary>
	public void UpdateTimer()
	{
		TimeSpan t = TimeSpan.FromSeconds(timeLeft);
		string result = string.Empty;
		if (t.Hours > 0)
		{
			result += t.Hours + I18NDictionary.Get("chat", "time_hour", "h") + " ";
		}

		if (t.Minutes > 0)
		{
			result += t.Minutes + I18NDictionary.Get("chat", "time_minute", "m") + " ";
		}

		if (t.Seconds > 0)
		{
			result += t.Seconds + I18NDictionary.Get("chat", "time_second", "s");
		}

		if (timeLeftText != null)
		{
			timeLeftText.text = result;
		}
	}

	/// <summary>
	/// Returns the item of the last popup opened, or null if none has been opened yet.
	/// </summary>
	public ShopItem getLastItem()
	{
		return lastShopItem;
	}
}

/*
 * Shows a single time-limited shop offer built from a JSON node and keeps its countdown and buy
 * button current. Init stores the node in a static field, hides the panel when it is null, and
 * otherwise rebuilds the item grid, title and buy button. Init then snapshots the timer and starts
 * one coroutine per instance. Each second the coroutine recomputes the remaining time from real
 * elapsed time and updates the label. When the time runs out, it asks ShopServices to refresh the
 * shop once. The two buy paths pick the box type from the first box item in the grid and hand the
 * purchase to ShopServices.
 */
#define CM_DEBUG

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using System;
using SimpleJSON;
using UnityEngine.Purchasing;

public class OfferManager : MonoBehaviour {

    public GameObject offerObject;
    public TextMeshProUGUI title;
    public TextMeshProUGUI subtitle;
    public TextMeshProUGUI titleSolo;
    public TextMeshProUGUI timerOffer;
    public TextMeshProUGUI valueOffer;
    public TextMeshProUGUI paymentAmount;
    public TextMeshProUGUI resourcesAmount;
    public Button buttonIAP;
    public Button buttonResources;
    public Image coinsImage;
    public Image cashImage;

    /// <summary>
    /// Static, so IsOfferAvailable can answer without an instance; Init(null) clears it and marks
    /// the offer as unavailable.
    /// </summary>
    static JSONNode data;
    PaymentResourceType paymentType;
    float timeLeft;
    float timeLeftWhenCreated;
    float timeWhenCreated;
    /// <summary>
    /// Stops the coroutine from calling RefreshShop every second after expiry; only Init resets it,
    /// so a new offer re-arms the refresh.
    /// </summary>
    bool refreshing = false;
    /// <summary>
    /// Holds the running coroutine, so repeated Init calls reuse the one loop instead of stacking
    /// several timers.
    /// </summary>
    IEnumerator routine = null;
    /// <summary>
    /// Filled only by SetBuyButton for cash or coins and read by HasEnoughResources, so the button
    /// must be set before the affordability check.
    /// </summary>
    int paymentAmoutValue;

    public GameObject smallItemPrefab;
    public GameObject bigItemPrefab;
    public GameObject plusItemPrefab;
    public Transform gridParent;
    List<GameObject> plusItems = new List<GameObject>();

    public void Init(JSONNode dataRaw)
    {
        data = dataRaw;
        if (data == null) {
            HideOffer();
            return;
        }

        // The JSON value is parsed as an int; a missing or non-numeric type throws and aborts the
        // rest of Init.
        paymentType = (PaymentResourceType) int.Parse(data["payment"]["type"]);
        if (paymentType == PaymentResourceType.real)
        {
            FindObjectOfType<IAPManager>().RefreshOfferProduct(data["payment"]);
        }

        refreshing = false;
		// Old items are cleared before new ones are made, so calling Init again replaces the grid
		// instead of appending to it.
		DestroyPreviousItems();
		ShowOffer();
		CreateOfferItems();
		SetTitle();
		SetBuyButton();

		// Real elapsed time is measured from this snapshot. For example, timer "90" and 30.7 s
		// elapsed give 90 - 30 = 60.
		timeLeft = float.Parse(data["timer"]);
		timeLeftWhenCreated = timeLeft;
        timeWhenCreated = Time.realtimeSinceStartup;

        //Check payment type and check if you have enough resourse to buy to change color.
        if (!HasEnoughResources())
		{
			SetNotEnoughResourcesColor();
		}
		else
		{
			SetCanBuyResourcesColor();
		}

        if (routine == null) {
            routine = UpdateTimeoutsRoutine();
            StartCoroutine(routine);
        }
	}

    public void DestroyPreviousItems(){
        OfferItem[] ItemTemp = gridParent.GetComponentsInChildren<OfferItem>();
        foreach (OfferItem child in ItemTemp){
            Destroy(child.gameObject);
        }
        // Plus separators are tracked in their own list rather than found by component; the null
        // check skips any already destroyed.
        foreach (GameObject plus in plusItems){
            if (plus != null) Destroy(plus);
        }
        plusItems.Clear();
    }

    public static bool IsOfferAvailable(){
        return data != null;
    }

	public void HideOffer() {
		offerObject.SetActive(false);
	}

	public void ShowOffer() {
		offerObject.SetActive(true);
	}

	void CreateOfferItems()
	{
		var items = data["items"];
		// One item uses the big prefab. Two or more use small prefabs with a plus between each
		// neighbouring pair, e.g. three items give small, plus, small, plus, small. Zero items
		// create nothing.
		if (items.Count == 1)
		{
            OfferItem newItem = Instantiate(bigItemPrefab, gridParent).GetComponent<OfferItem>();
            newItem.Init(items[0]);
			newItem.gameObject.transform.localScale = Vector3.one;
			newItem.gameObject.transform.localPosition = Vector3.zero;
		}
		else if (items.Count >= 2)
		{
			for (int i = 0; i < items.Count; i++)
			{
                // A failing item is logged and skipped, and the loop goes on. If Init throws, the
                // plus after that item is not created either.
                try{
                    OfferItem newItem = Instantiate(smallItemPrefab, gridParent).GetComponent<OfferItem>();
                    newItem.gameObject.transform.localScale = Vector3.one;
                    newItem.gameObject.transform.localPosition = Vector3.zero;
                    newItem.Init(items[i]);
                    if (i < items.Count - 1)
                    {
                        var plusItem = Instantiate(plusItemPrefab, gridParent);
                        plusItems.Add(plusItem);
                        plusItem.transform.localScale = Vector3.one;
                        plusItem.transform.localPosition = Vector3.zero;
                    }

                }catch(Exception e){
                    Debug.LogError("Error parsing offers on shop: " + e.ToString());
                }
			}
		}
	}

	void SetTitle() {
        // A subtitle switches to the two-line title; otherwise only titleSolo is shown.
        if (data["subtitle"] != null)
		{
			title.text = data["title"];
			subtitle.text = data["subtitle"];
			title.enabled = true;
			subtitle.enabled = true;
			titleSolo.enabled = false;
        }
        else
        {
			title.enabled = false;
			subtitle.enabled = false;
			titleSolo.enabled = true;
			titleSolo.text = data["title"];
        }
		// A value_mult of "3" is shown as "X3".
		valueOffer.text = "X" + data["value_mult"];
	}

	public void SetBuyButton()
	{
		// The type is parsed again so this method also works when called on its own after data is
		// set.
		paymentType = (PaymentResourceType)int.Parse(data["payment"]["type"]);
		if (paymentType == PaymentResourceType.cash)
		{
			buttonResources.gameObject.SetActive(true);
			buttonIAP.gameObject.SetActive(false);
			cashImage.enabled = true;
			coinsImage.enabled = false;
			resourcesAmount.text = int.Parse(data["payment"]["amount"]).ToString();
			paymentAmoutValue = int.Parse(data["payment"]["amount"]);
		}
		else if (paymentType == PaymentResourceType.coins)
		{
			buttonResources.gameObject.SetActive(true);
			buttonIAP.gameObject.SetActive(false);
			cashImage.enabled = false;
			coinsImage.enabled = true;
			resourcesAmount.text = int.Parse(data["payment"]["amount"]).ToString();
			paymentAmoutValue = int.Parse(data["payment"]["amount"]);
		}
		else if (paymentType == PaymentResourceType.real)
		{
			buttonResources.gameObject.SetActive(false);
            buttonIAP.gameObject.SetActive(true);
		    // Until IAPManager has an offer product, the price label keeps whatever text it had.
		    if (IAPManager.offerProduct != null) {
		        paymentAmount.text = IAPManager.offerProduct.localizedPriceString;
		    }
        }
	}

	public void SetNotEnoughResourcesColor()
	{
		Color color = new Color();
		ColorUtility.TryParseHtmlString("#FF3F5BFF", out color);
		resourcesAmount.color = color;
	}

	public void SetCanBuyResourcesColor()
	{
		Color color = new Color();
		ColorUtility.TryParseHtmlString("#FFFFFFFF", out color);
		resourcesAmount.color = color;
	}

	public void UpdateTimer()
	{
		// Zero parts are left out, e.g. 3725 s gives "1h 2m 5s" and 3600 s gives "1h ". Zero or
		// negative time gives an empty label.
		TimeSpan t = TimeSpan.FromSeconds(timeLeft);
		string answer = string.Empty;
		if (t.Hours > 0)
		{
			answer += t.Hours + "h ";
		}
		if (t.Minutes > 0)
		{
			answer += t.Minutes + "m ";
		}
		if (t.Seconds > 0)
		{
			answer += t.Seconds + "s";
		}
		if (timerOffer != null)
		{
			timerOffer.text = answer;
		}
	}

	IEnumerator UpdateTimeoutsRoutine()
	{
		while (true)
		{
			// The tick only paces updates; the value itself comes from real elapsed time, so late
			// ticks do not make the count drift.
			yield return new WaitForSeconds(1f);
			SubstractOneSecondToShopTimer();
			UpdateTimer();
            if (!refreshing && timeLeft <= 0){
                refreshing = true;
                ShopServices service = FindObjectOfType<ShopServices>();
                service.RefreshShop();
            }
		}
	}

    void SubstractOneSecondToShopTimer(){
        // Elapsed time is truncated to whole seconds, so the label changes only once a full second
        // has passed.
        timeLeft = timeLeftWhenCreated - (int)(Time.realtimeSinceStartup - timeWhenCreated);
	}

	public void BuyOfferResources() {
		// The flag passed on is true for coin offers and false for cash offers. With no
		// ShopManager, the method returns and nothing happens.
		if (!HasEnoughResources())
		{
            ShopManager shopManager = FindObjectOfType<ShopManager>();
            if (shopManager == null) {
                return;
            }
			shopManager.OpenNotEnoughResources (PaymentResourceType.coins == paymentType);
		}
		else
		{
			// The first box item found sets the type; if there are none, Amateur is used.
			BoxType type = BoxType.Amateur;
			OfferItem[] ItemTemp = gridParent.GetComponentsInChildren<OfferItem>();
			foreach (OfferItem child in ItemTemp)
			{
				if (child.GetComponent<OfferItem>().type == OfferItemType.box)
				{
					type = child.GetComponent<OfferItem>().bt;
					break;
				}
			}

			ShopServices shopService = FindObjectOfType <ShopServices>();
			shopService.BuyOffer (type);
		}
	}

	public void OpenRealMoneyPayment()
	{
		BoxType type = BoxType.Amateur;
		OfferItem[] ItemTemp = gridParent.GetComponentsInChildren<OfferItem>();
		foreach (OfferItem child in ItemTemp)
		{
			if (child.GetComponent<OfferItem>().type == OfferItemType.box)
			{
				type = child.GetComponent<OfferItem>().bt;
				break;
			}
		}

		ShopServices shopService = FindObjectOfType <ShopServices>();
        // IAPManager.offerProduct must already be loaded here, since its SKU is read directly.
        shopService.InsertTemporalPaymentOffer(IAPManager.offerProduct.GetSKU(), true, type);
    }

	public bool HasEnoughResources()
	{
		// Cash and coins compare the price against the user's balance, e.g. a price of 500 with
		// 400 coins returns false. Real-money offers and any other type count as affordable.
		switch (paymentType)
		{
			case PaymentResourceType.cash:
			{
				if (paymentAmoutValue > User.cash)
				{
					return false;
				}
				break;
			}

			case PaymentResourceType.coins:
			{
				if (paymentAmoutValue > User.coins)
				{
					return false;
				}
				break;
			}

			case PaymentResourceType.real:
			{
				return true;
			}
		}
		return true;
	}
}

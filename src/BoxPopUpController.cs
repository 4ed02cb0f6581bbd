/*
 * Shows the details popup for one box. Init fills the image, name, division, prize and price
 * texts, then hides every action control and turns one on by status. WaitingTimeout shows the
 * accelerate button and a timer refreshed by a coroutine. Idle shows free unlocking when no box is
 * unlocking, or a coin buyout otherwise. The buy actions compare User.coins with
 * BoxesManager.GetTimeoutPrice, then call BoxServices, log analytics and close, or else open the
 * not-enough-coins panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BoxPopUpController : MonoBehaviour 
{
	public GameObject popUpBg;
	public GameObject boxPopUpHolder;
	public GameObject timeleftHolder;
	public GameObject notEnoughCoinsHolder;
	public Image boxImage;
	public TextMeshProUGUI boxName;
	public TextMeshProUGUI cashAmount;
	public TextMeshProUGUI cardAmount;
	public TextMeshProUGUI divisionText;
	public TextMeshProUGUI epicAmount;
	public TextMeshProUGUI rareAmount;
	public TextMeshProUGUI timeButtonText;
	public TextMeshProUGUI priceAccelerationText;
	public TextMeshProUGUI priceBuyOutText;
	public TextMeshProUGUI timeLeft;
	public Button unlockButton;
	public Button buyAccelerateButton;
	public Button buyTimeoutButton;

	private BoxesManager bm;
	public Color redPriceColor;
	public Color whitePriceColor;

	private BoxData bd;

	void Start()
	{
		// Init, the prices and the timer all use bm, so the popup must have run Start before Init
		// is called.
		bm = FindObjectOfType<BoxesManager>();
	}

	public void Init(BoxData bd)
	{
		popUpBg.SetActive(true);
		boxPopUpHolder.SetActive(true);

		this.bd = bd;

		boxImage.sprite = CardImageHelper.GetBox(bd.type);
		boxName.text = bd.name;
		divisionText.text = I18NDictionary.Get("info","user_division", "Division") + " " + bd.division;
		cashAmount.text = bd.possibleCashPrize;
		cardAmount.text = "x" + bd.totalCards;
		rareAmount.text = "x" + bd.GetPossibleCardPrizeByRarity(CardRarity.Rare);
		epicAmount.text = "x" + bd.GetPossibleCardPrizeByRarity(CardRarity.Epic);
		
		
		// Both price labels turn red only when the price exceeds the user's coins, e.g. price 5
		// with 4 coins is red and with 5 coins is white.
		SetPriceText();

		// Everything is hidden first so the status switch turns on exactly one control; any status
		// other than these two leaves all of them hidden.
		timeleftHolder.SetActive(false);
		buyAccelerateButton.gameObject.SetActive(false);
		buyTimeoutButton.gameObject.SetActive(false);
		unlockButton.gameObject.SetActive(false);

		switch(bd.status)
		{
			case BoxStatus.WaitingTimeout :
				// desbloquendo
				buyAccelerateButton.gameObject.SetActive(true);
				priceAccelerationText.text = bm.GetTimeoutPrice(bd).ToString();
				SetTimeLeftLabel();
				// Keeps the label live while the popup is active and the box is still unlocking.
				StartCoroutine(UpdateTimerRoutine());
				timeleftHolder.SetActive(true);
				break;

			case BoxStatus.Idle :
				// bloqueado
				if (bm.IsAnyBoxInProgress() == false)
				{
					timeButtonText.text = bm.GetBoxTimer(bd);
					unlockButton.gameObject.SetActive(true);
				}
				else
				{
					// Tem outro box desbloqueando, havera um preço de buyout
					buyTimeoutButton.gameObject.SetActive(true);
					priceBuyOutText.text = bm.GetTimeoutPrice(bd).ToString();
				}
				break;
		}
	}

	public void BuyAcceleration()
	{
		if (HasEnoughCoins())
		{
			FindObjectOfType<BoxServices>().BuyBoxTimeout(bd.id);
			// Logs the price recomputed after the purchase call, from the same bd.
			AnalyticBoxesEventManager.BoxUnblockbyCoinsEvent(User.userDivision, User.userLevel, (int)bd.type, bm.GetTimeoutPrice(bd));
			Close();
		}	else 
		{
			OpenNotEnoughCoins();
		}
	}

	/// <summary>
	/// Same steps as BuyAcceleration; this one serves the buyout button shown for an idle box while
	/// another box is unlocking.
	/// </summary>
	public void BuyTimeout()
	{
		if (HasEnoughCoins())
		{
			FindObjectOfType<BoxServices>().BuyBoxTimeout(bd.id);
			AnalyticBoxesEventManager.BoxUnblockbyCoinsEvent(User.userDivision, User.userLevel, (int)bd.type, bm.GetTimeoutPrice(bd));
			Close();
		}
		else 
		{
			OpenNotEnoughCoins();
		}
	}

	public void StartUnlock()
	{
		FindObjectOfType<BoxServices>().StartBoxUnlock(bd.id);
		// The box's full timeLeft is reported as the unlock duration.
		AnalyticBoxesEventManager.BoxBeginUnblockEvent(User.userDivision, User.userLevel, (int)bd.type, bd.timeLeft);
		Close();	
	}

	private bool HasEnoughCoins()
	{
		// Having exactly the price counts as enough, which matches SetPriceText turning red only
		// above it.
		return User.coins >= bm.GetTimeoutPrice(bd);
	}

	public void Close()
	{
		StopCoroutine("UpdateTimerRoutine");
		popUpBg.SetActive(false);	
		boxPopUpHolder.SetActive(false);
	}

	public void SetTimeLeftLabel()
	{
		// Text comes from the scene's box controller with the same id; it is empty when no
		// controller matches.
		timeLeft.text = bm.GetBoxTimer(bd);
	}

	private IEnumerator UpdateTimerRoutine()
	{
		while (isActiveAndEnabled && bd.status == BoxStatus.WaitingTimeout) 
		{
			// Waits before the first refresh because Init has already set the label once.
			yield return new WaitForSeconds(0.2f);
			SetTimeLeftLabel();
		}
	}

	private void SetPriceText()
	{
		priceAccelerationText.text = bm.GetTimeoutPrice(bd).ToString();
		priceBuyOutText.text = bm.GetTimeoutPrice(bd).ToString();

		if (bm.GetTimeoutPrice(bd) > User.coins)
		{
			priceAccelerationText.color = redPriceColor;
			priceBuyOutText.color = redPriceColor;
		}
		else
		{
			priceAccelerationText.color = whitePriceColor;
			priceBuyOutText.color = whitePriceColor;
		}
	}

	public void CloseAndGoShop()
	{
		// Goes to the cash purchase screen and then closes both the popup and the not-enough-coins
		// panel.
		FindObjectOfType<HeaderMenu>().GoToBuyCash();
		Close();
		notEnoughCoinsHolder.SetActive(false);
	}

	private void OpenNotEnoughCoins()
	{
		notEnoughCoinsHolder.SetActive(true);
	}

	public void CloseNotEnoughCoins()
	{
		notEnoughCoinsHolder.SetActive(false);
	}
}

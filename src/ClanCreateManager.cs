/*
 * Drives the create-club form, where the user steps through star thresholds and toggles between
 * open and invitation-only. CreateClanButton checks cash and name length, then passes the name,
 * description, type as 1 or 0 and the chosen threshold to ClubServices. The price label turns red
 * when the user can't afford a club. Lacking cash opens a popup whose button leads to the cash
 * shop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanCreateManager : MonoBehaviour {

    public TMP_InputField clanNameInput;
    public TMP_InputField clanDescInput;
    public TextMeshProUGUI clanTypeLabel;
    public TextMeshProUGUI starsNeededLabel;
    public TextMeshProUGUI priceLabel;

	/// <summary>
	/// Minimum stars a member needs to join; currentStarsIndex selects one entry.
	/// </summary>
	private int[] starsArray = { 0, 100, 300, 500, 700, 1000, 1300, 1500, 2000 };


	private int currentStarsIndex;

    private bool isOpen = true;

    public Color whiteColor;
    public Color redColor;

    public GameObject resourcesPopUp;

    /// <summary>
    /// Refreshes the price colour each time the form is shown, since cash may have changed.
    /// </summary>
    void OnEnable () {
        SetCreateButtonColors();
    }
	
	void Start () {
		currentStarsIndex = 0;
	     SetTypeLabel();
		SetStarsLabel();
		priceLabel.text = Config.createClubPrice.ToString();
        SetCreateButtonColors();
    }

	public void DecreaseStars()
	{
		if (currentStarsIndex > 0) 
		{
			currentStarsIndex--; 
		}
		SetStarsLabel();
	}

	public void IncreaseStars()
	{
		// Steps up only while the current threshold is within User.stars; e.g. with 250 stars the
		// index goes 0, 1, 2 and stops at 300.
		if (currentStarsIndex < (starsArray.Length - 1) && starsArray[currentStarsIndex] <= User.stars)
		{
			currentStarsIndex++;
		}
		SetStarsLabel();
	}

	public void SetStarsLabel()
	{
		starsNeededLabel.text = starsArray [currentStarsIndex].ToString ();
	}

    public void NextType()
    {
        // With only two types, NextType and PreviousType both just flip the flag.
        isOpen = !isOpen;
        SetTypeLabel();
    }

    public void PreviousType()
    {
        isOpen = !isOpen;
        SetTypeLabel();
    }

    public void SetTypeLabel()
    {
        if (isOpen)
        {
            clanTypeLabel.text = I18NDictionary.Get("club","open", "Open");
        }
        else
        {
            clanTypeLabel.text = I18NDictionary.Get("club","invitation", "Invitation");
        }
    }

    public void SetCreateButtonColors()
    {
        if (User.cash >= Config.createClubPrice)
        {
            priceLabel.color = whiteColor;
        }
        else
        {
            priceLabel.color = redColor;
        }
    }

    public void CreateClanButton()
    {
        // Cash is checked before the name, so a user short of cash sees the resources popup first.
        if (User.cash < Config.createClubPrice)
        {
            OpenNotEnoughResources();
            return;
        }

        string clanName = clanNameInput.text;
        string clanDesc = clanDescInput.text;
		int starsNeeded = starsArray[currentStarsIndex];
        // Convert.ToInt32 turns true into 1 and false into 0.
        int isOpen = Convert.ToInt32(this.isOpen);

        if (clanName.Length < 3)
        {
            UIOverlayManager.CreateErrorOverlay(I18NDictionary.Get("club","error_name", "Name should at least contain 3 characters"), null);
            return;
        }

        ClubServices cs = FindObjectOfType<ClubServices>();
        if (cs != null)
        {
            cs.CreateClub(clanName, clanDesc, isOpen, starsNeeded);
        }
    }

    public void OpenNotEnoughResources()
    {
        resourcesPopUp.SetActive(true);
    }

    public void CloseResourcesPopUp()
    {
        resourcesPopUp.SetActive(false);
    }

    public void CloseResourcesAndGoShop()
    {
        CloseResourcesPopUp();
        // Turns section swiping back on before moving to the shop.
        SectionManager.canSwipeSection = true;
        Debug.Log("Enabled swipe");
        FindObjectOfType<HeaderMenu>().GoToBuyCash();
    }
}

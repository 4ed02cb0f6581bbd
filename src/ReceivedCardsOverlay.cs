/*
 * Shows a card received through the club, with its copy count and its donors, drawn as either a
 * player card or a magic card.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReceivedCardsOverlay : MonoBehaviour
{

	[SerializeField] public Text cardAmount;
	[SerializeField] public Text donators;
	[SerializeField] public GameObject bg;
	[SerializeField] public GameObject holder;
	[SerializeField] public LineupCard card;

	CollectionManager cm;

	public void Start(){
		
		ClubConnectionManager.CheckIfReceivedCards();
		cm = FindObjectOfType<CollectionManager>();
	}

	public void Init(int idCard, int cardAmount, string donators){
		this.cardAmount.text = "x"+cardAmount + " "+I18NDictionary.Get("club", "cards_from", "cards from:");
		this.donators.text = donators;
		cm = FindObjectOfType<CollectionManager>();
        CardData c = null;
        // Lookup errors are swallowed, so an id not found among player cards falls through to the
        // magic card lookup.
        try
        {
            c = cm.GetPlayerById(idCard);
        }
        catch { }
        if(c == null)
        {
            c = cm.GetMagicById(idCard);
            card.InitMagicCard(c);
        }
        else
        {
            card.InitCard(c);
        }
        
		bg.SetActive(true);
		holder.SetActive(true);
	}

	public void Close(){
		bg.SetActive(false);
		holder.SetActive(false);

		// Hiding the overlay alone would leave the received_cards entry in the shared club data,
		// so the entry is also cleared here.
		ClubConnectionManager.dataRaw["received_cards"] = null;
	}

}

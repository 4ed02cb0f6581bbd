/*
 * Relays shop activity through static events: card purchases and donations, box and cash
 * purchases, shop refreshes, shop data changes and the end of the card timer. Each ...Event method
 * checks for subscribers and then passes its arguments straight through, so the events carry only
 * the data callers supply. Static events let any script listen without holding an instance of this
 * component.
 */
using UnityEngine;

public class ShopEventManager : MonoBehaviour {

    //Card bought
	public delegate void CardBoughtHandler( CardData cd);
    public static event CardBoughtHandler CardBought;
	/// <summary>
	/// The CardData reference goes to every handler unchanged.
	/// </summary>
	public static void CardBoughtEvent (CardData cd) {
        if (CardBought != null) {
			CardBought (cd);
		}
    }

    //Card donated
	public delegate void CardDonatedHandler(CardData cd, int exp, int cash );
    public static event CardDonatedHandler CardDonated;
	/// <summary>
	/// exp and cash are forwarded as given; this class computes no rewards.
	/// </summary>
	public static void CardDonatedEvent (CardData cd, int exp, int cash) {
        if (CardDonated != null) {
			CardDonated (cd, exp, cash );
		}
    }

	public delegate void CardReceivedDonationHandler(CardData cd, int amount );
    public static event CardReceivedDonationHandler CardReceivedDonation;
	/// <summary>
	/// The method name says FromDonation, but the event it raises is CardReceivedDonation.
	/// </summary>
	public static void CardReceivedFromDonationEvent (CardData cd, int amount) {
        if (CardReceivedDonation != null) {
			CardReceivedDonation (cd, amount);
		}
    }

	//Box Bought
	public delegate void BoxBoughtHandler();
    public static event BoxBoughtHandler BoxBought;
	/// <summary>
	/// A box purchase carries no details, only the fact that one happened.
	/// </summary>
	public static void BoxBoughtEvent () {
        if (BoxBought != null) {
			BoxBought ();
		}
    }

    //Shop Refresh
    public delegate void ShopDidRefreshHandler ();
    public static event ShopDidRefreshHandler ShopDidRefresh;
    public static void ShopDidRefreshEvent () { 
        if (ShopDidRefresh != null) {
            ShopDidRefresh ();
        }
    }

    //External Purchase
    public delegate void CashBoughtHandler (int amount);
    public static event CashBoughtHandler CashBought;
    /// <summary>
    /// amount is relayed with no validation.
    /// </summary>
    public static void CashBoughtEvent (int amount) {
        if (CashBought != null) {
            CashBought (amount);
        }
    }

    //ShopData modification
    public delegate void ShopDataSetHandler (int refreshTime);
    public static event ShopDataSetHandler ShopDataSet;
    /// <summary>
    /// timeLeft arrives at listeners through the parameter the delegate names refreshTime.
    /// </summary>
    public static void ShopDataSetEvent (int timeLeft) {
        if (ShopDataSet != null) {
            ShopDataSet (timeLeft);
        }
    }

    public delegate void ShopCardTimerDidFinishHandler ();
    public static event ShopCardTimerDidFinishHandler ShopCardTimerDidFinish;
    /// <summary>
    /// The method name drops the Did found in the event name ShopCardTimerDidFinish.
    /// </summary>
    public static void ShopCardTimerFinishedEvent () {
        if (ShopCardTimerDidFinish != null) {
            ShopCardTimerDidFinish ();
        }
    }

}

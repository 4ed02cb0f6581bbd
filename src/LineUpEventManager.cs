/*
 * Acts as a static event hub for the lineup screen. Each event has a matching static raise method
 * that invokes it only when it has subscribers, so senders and listeners never need references to
 * each other. Several events share one delegate type. StopShaking and CardSwapDone share one.
 * ShowPopUp and HidePopUp share another. UnselectCard and DeactivatePanel share a third. Because
 * the events are static, listeners must unsubscribe themselves.
 */
using UnityEngine;

public class LineUpEventManager : MonoBehaviour
{
    public delegate void SortCardsEventHandler(string order);
    public static event SortCardsEventHandler SortCard;

	public delegate void ChangeCardEventHandler(GameObject card, int position);
	public static event ChangeCardEventHandler ChangeCard;

	public delegate void ImproveCardEventHandler(LineupCard card);
	public static event ImproveCardEventHandler ImproveCard;

	public delegate void ClickCardeventHandler(GameObject card, int position);
	public static event ClickCardeventHandler ClickCard;

	public delegate void DeactivatePanelEventHandler();
	public static event DeactivatePanelEventHandler UnselectCard;

	/// <summary>
	/// One parameterless delegate type backs both StopShaking and CardSwapDone, so a handler for
	/// either can be used for the other.
	/// </summary>
	public delegate void StopShakingEventHandler();
	public static event StopShakingEventHandler StopShaking;
	public static event StopShakingEventHandler CardSwapDone;

	public	delegate	void	SkillInfoPopUpEventHandler(GameObject SkillInfo);
	public	static	event	SkillInfoPopUpEventHandler ShowPopUp;
	public	static	event	SkillInfoPopUpEventHandler HidePopUp;

	/// <summary>
	/// DeactivatePanel shares UnselectCard's delegate type and is raised separately by
	/// DeactivatePanelEvent.
	/// </summary>
	public static event DeactivatePanelEventHandler DeactivatePanel;

	public delegate void ImproveCardDidFinishEventHandler(CardData cd, int exp);
	public static event ImproveCardDidFinishEventHandler ImproveCardDidFinish;

	public delegate void ChangeLineupDidFinishEventHandler();
	public static event ChangeLineupDidFinishEventHandler ChangeLineupDidFinish;

	public delegate void CardReceivedDidFinishEventHandler(CardData cd);
	public static event CardReceivedDidFinishEventHandler CardReceivedDidFinish;

	public delegate void LevelUptoMenuEventHandler();
	public static event LevelUptoMenuEventHandler LevelUptoMenu;

	/// <summary>
	/// The null check stops a NullReferenceException when no handler is subscribed; raising with no
	/// listeners does nothing.
	/// </summary>
	public static void SortCardEvent(string order)
	{
		if (SortCard != null) {
            SortCard (order);
        }
	}

	public static void ChangeCardEvent(GameObject card, int position)
    {
        if(ChangeCard != null)
        {
            ChangeCard(card, position);
        }
    }

	public static void ImproveCardEvent(LineupCard card)
	{
		if (ImproveCard != null) {
			ImproveCard(card);
		}
	}

	/// <summary>
	/// HomeSoundManager listens for this event to play a sound that depends on whether the card is
	/// blocked.
	/// </summary>
	public static void ClickCardEvent(GameObject card, int position)
	{
		if(ClickCard != null)
		{
			ClickCard (card, position);
		}
	}

	public static void UnselectCardEvent()
	{
		if(UnselectCard != null)
		{
			UnselectCard ();
		}
	}

	public static void ImproveCardDidFinishEvent(CardData cd, int exp)
	{
		if (ImproveCardDidFinish != null) {
			ImproveCardDidFinish (cd, exp);
		}
	}

	public static void CardReceivedDidFinishEvent(CardData cd)
	{
		if (CardReceivedDidFinish != null) {
			CardReceivedDidFinish (cd);
		}
	}

	public static void ChangeLineupDidFinishEvent()
	{
		if (ChangeLineupDidFinish != null) {
			ChangeLineupDidFinish ();
		}
	}

	public static void StopShakingEvent()
	{
		if (StopShaking != null) {
			StopShaking ();
		}
	}

	public static void CardSwapDoneEvent()
	{
		if (CardSwapDone != null) {
			CardSwapDone ();
		}
	}

	public static void ShowPopUpEvent(GameObject SkillInfo)
	{
		if (ShowPopUp != null) {
			ShowPopUp (SkillInfo);
		}
	}

	public static void HidePopUpEvent(GameObject SkillInfo)
	{
		if (HidePopUp != null) {
			HidePopUp (SkillInfo);
		}
	}

	public static void DeactivatePanelEvent()
	{
		if (DeactivatePanel != null) {
			DeactivatePanel ();
		}
	}

	public static void LevelUptoMenuEvent()
	{
		if (LevelUptoMenu != null) {
			LevelUptoMenu ();
		}
	}
}

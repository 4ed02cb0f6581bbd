/*
 * A static hub of parameterless UI and sound events plus three that carry data: an AudioClip, a
 * bool and a club-joined notice. Any script can subscribe without a reference to this component.
 * Each static raise method checks its event for null before invoking it, so raising an event with
 * no subscribers does nothing instead of throwing. Raisers in this document include
 * LevelUpAnimation, which fires BoingProgress, BoxFall, BarComplete and Yeah. Because the events
 * are static, subscribers outlive scene changes unless they unsubscribe themselves, usually in
 * OnDisable.
 */
using UnityEngine;

public class HomeEventManager : MonoBehaviour {
	//Sliding
	public delegate void SwipeEventHandler();
	
	public static event SwipeEventHandler ScreenSwiped;
	public static event SwipeEventHandler RightSwipe;
	public static event SwipeEventHandler LeftSwipe;

	// Play Button Tapped
	public delegate void PlayButtonEventHandler();
	
	public static event PlayButtonEventHandler ButtonTapped;


	//Header
	public delegate void RewardEventHandler();
	
	public static event RewardEventHandler RewardHome;

	public delegate void PopupEventHandler();
	
	public static event PopupEventHandler PopupHome;


	//Boxes
	public delegate void BoxFallEventHandler();
	public static event BoxFallEventHandler BoxFall;

	public delegate void BoxOpenEventHandler();
	public static event BoxOpenEventHandler BoxOpen;

	public delegate void NewCardEventHandler();
	public static event NewCardEventHandler NewCard;


	//Play Game
	public delegate void BoingProgressEventHandler();
	public static event BoingProgressEventHandler BoingProgress;

	public delegate void BarCompleteEventHandler();
	public static event BarCompleteEventHandler BarComplete;


	//Market
	public delegate void EnterAllDivisionsEventHandler();
	public static event EnterAllDivisionsEventHandler EnterAllDivisions;

	public delegate void ButtonFilterEventHandler();
	public static event ButtonFilterEventHandler ButtonFilter;

	public delegate void ButtonErrorEventHandler();
	public static event ButtonErrorEventHandler ButtonError;

	public delegate void ButtonBuyEventHandler();
	public static event ButtonBuyEventHandler ButtonBuy;


	//Misc
	public delegate void ClockEventHandler();
	public static event ClockEventHandler Clock;

	public delegate void YeahEventHandler();
	public static event YeahEventHandler Yeah;

    public delegate void LevelUpEventHandler();
	public static event LevelUpEventHandler LevelUp;

    public delegate void CustomSoundEventHandler(AudioClip audio);
    /// <summary>
    /// The clip is passed straight through to subscribers, so any listener can play it.
    /// </summary>
    public static event CustomSoundEventHandler CustomSound; 

    public delegate void ShopLoadedEventHandler();
    public static event ShopLoadedEventHandler ShopLoaded;

    public delegate void BoxPressedEventHandler();
    public static event BoxPressedEventHandler BoxPressed;

    /// <summary>
    /// The bool is forwarded unchanged to subscribers of FacebookPhoto.
    /// </summary>
    public delegate void CanUseFacebookPhotoEventHandler(bool b);
    public static event CanUseFacebookPhotoEventHandler FacebookPhoto;

    /// <summary>
    /// Reuses the parameterless play-button delegate type rather than declaring its own.
    /// </summary>
    public static event PlayButtonEventHandler ClubJoined;

    /// <summary>
    /// Raises ClubJoined. Like every raise method here, it does nothing when no one has subscribed.
    /// </summary>
    public static void ClubJoinedEvent()
    {
        if (ClubJoined != null)
        {
            ClubJoined();
        }
    }

    public static void FacebookPhotoEvent(bool b)
    {
        if (FacebookPhoto != null)
        {
            FacebookPhoto(b);
        }
    }

    public static void CustomSoundEvent(AudioClip audio)
	{
		if (CustomSound != null) 
		{
			CustomSound(audio);
		}
	}

    public static void ShopLoadedEvent()
	{
		if (ShopLoaded != null) 
		{
			ShopLoaded();
		}
	}

    public static void BoxPressedEvent()
    {
        if(BoxPressed != null)
        {
            BoxPressed();
        }
    }

	public static void ButtonTapEvent()
	{
		if (ButtonTapped != null) 
		{
			ButtonTapped();
		}
	}
	
	public static void SwipeEvent()
	{
		if (ScreenSwiped != null) 
		{
			ScreenSwiped();
		}
	}

	public static void RightSwipeEvent()
	{
		if (RightSwipe != null) 
		{
			RightSwipe();
		}
	}

	public static void LeftSwipeEvent()
	{
		if (LeftSwipe != null) 
		{
			LeftSwipe();
		}
	}

	public static void RewardEvent()
	{
		if (RewardHome != null) 
		{
			RewardHome();
		}
	}

	public static void PopupEvent()
	{
		if (PopupHome != null) 
		{
			PopupHome();
		}
	}

	public static void BoxFallEvent()
	{
		if (BoxFall != null) 
		{
			BoxFall();
		}
	}

	public static void BoxOpenEvent()
	{
		if (BoxOpen != null) 
		{
			BoxOpen();
		}
	}

	public static void NewCardEvent()
	{
		if (NewCard != null) 
		{
			NewCard();
		}
	}

	public static void BoingEvent()
	{
		if (BoingProgress != null) 
		{
			BoingProgress();
		}
	}

	public static void BarCompleteEvent()
	{
		if (BarComplete != null) 
		{
			BarComplete();
		}
	}

	public static void EnterAllDivisionsEvent()
	{
		if (EnterAllDivisions != null) 
		{
			EnterAllDivisions();
		}
	}

	public static void ButtonFilterEvent()
	{
		if (ButtonFilter != null) 
		{
			ButtonFilter();
		}
	}

	public static void ButtonErrorEvent()
	{
		if (ButtonError != null) 
		{
			ButtonError();
		}
	}

	public static void ButtonBuyEvent()
	{
		if (ButtonBuy != null) 
		{
			ButtonBuy();
		}
	}

	public static void ClockEvent()
	{
		if (Clock != null) 
		{
			Clock();
		}
	}

	public static void YeahEvent()
	{
		if (Yeah != null) 
		{
			Yeah();
		}
	}

    public static void LevelUpEvent()
    {
        if (LevelUp != null)
        {
            LevelUp();
        }
    }
}

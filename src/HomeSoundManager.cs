/*
 * Turns game events into sound effects through a single AudioSource. OnEnable subscribes one
 * handler per static event on HomeEventManager, ShopEventManager and LineUpEventManager, and
 * OnDisable removes the same set. Most handlers play one fixed clip. A few choose a clip from the
 * event's data or play two. Each sound passes through playEffectSound, which checks the global
 * effects setting on every call.
 */
using UnityEngine;

public class HomeSoundManager : MonoBehaviour {

	//Play Sound Effects
	public AudioClip buttonTap, slide, reward, popup, boxFall, boxOpen, card, boing, barComplete, woosh, buttonFilter, buttonError, buttonBuy, clock, yeah;
	public AudioSource effects;

	/// <summary>
	/// The events are static, so they keep a reference to this component until it unsubscribes;
	/// OnDisable must remove exactly what is added here.
	/// </summary>
	void OnEnable(){
		HomeEventManager.ButtonTapped += OnButtonTapped;
		HomeEventManager.ScreenSwiped += OnHomeSlided;
		HomeEventManager.RewardHome += OnReward;
		HomeEventManager.PopupHome += OnPopup;
		HomeEventManager.BoxFall += OnBoxFall;
		HomeEventManager.BoxOpen += OnBoxOpen;
		HomeEventManager.NewCard += OnCard;
		HomeEventManager.BoingProgress += OnBoing;
		HomeEventManager.BarComplete += OnBarComplete;
		HomeEventManager.EnterAllDivisions += OnWoosh;
		HomeEventManager.ButtonFilter += OnButtonFilter;
		HomeEventManager.ButtonError += OnButtonError;
		HomeEventManager.ButtonBuy += OnButtonBuy;
		HomeEventManager.Clock += OnClock;
		HomeEventManager.Yeah += OnYeah;
		HomeEventManager.LevelUp += OnLevelUp;
		ShopEventManager.CardBought += OnCardBought;
		LineUpEventManager.ClickCard += OnCardSelection;
		HomeEventManager.CustomSound += OnCustomSound;
	}

	void OnDisable(){
		HomeEventManager.ButtonTapped -= OnButtonTapped;
		HomeEventManager.ScreenSwiped -= OnHomeSlided;
		HomeEventManager.RewardHome -= OnReward;
		HomeEventManager.PopupHome -= OnPopup;
		HomeEventManager.BoxFall -= OnBoxFall;
		HomeEventManager.BoxOpen -= OnBoxOpen;
		HomeEventManager.NewCard -= OnCard;
		HomeEventManager.BoingProgress -= OnBoing;
		HomeEventManager.BarComplete -= OnBarComplete;
		HomeEventManager.EnterAllDivisions -= OnWoosh;
		HomeEventManager.ButtonFilter -= OnButtonFilter;
		HomeEventManager.ButtonError -= OnButtonError;
		HomeEventManager.ButtonBuy -= OnButtonBuy;
		HomeEventManager.Clock -= OnClock;
		HomeEventManager.Yeah -= OnYeah;
		HomeEventManager.LevelUp -= OnLevelUp;
		ShopEventManager.CardBought -= OnCardBought;
		LineUpEventManager.ClickCard -= OnCardSelection;
		HomeEventManager.CustomSound -= OnCustomSound;
	}

	void OnCustomSound(AudioClip audio)
	{
		playEffectSound(audio);
	}

	/// <summary>
	/// Plays the bar-complete sound only once the repeat count reaches the amount needed for the
	/// next level. For example, 5 of 5 plays it and 4 of 5 stays silent.
	/// </summary>
	void OnCardBought(CardData cd) { 
		if(cd.repeatedCount >= cd.repeatedNeededNextLevel)
			OnBarComplete();
	}

	void OnCardSelection(GameObject card, int position) {
		// A blocked lineup card gets the error sound; any other card gets the box-open sound.
		if(card.GetComponent<LineupCard>().blocked)
			OnButtonError();
		else
			OnBoxOpen();
	}

	void OnButtonTapped()
	{
		playEffectSound(buttonTap); }

	void OnHomeSlided() {
		playEffectSound(slide);
	}

	void OnReward() {	playEffectSound(reward); }
	void OnPopup() {	playEffectSound(popup);	}
	void OnBoxFall() {	playEffectSound(boxFall);	}
	void OnBoxOpen() {	playEffectSound(boxOpen);	}
	void OnCard() {		playEffectSound(card);		}
	void OnBoing() {	playEffectSound(boing);		}
	void OnBarComplete(){playEffectSound(barComplete);	}
	void OnWoosh(){		playEffectSound(woosh);		}
	void OnButtonFilter(){playEffectSound(buttonFilter);}
	void OnButtonError(){playEffectSound(buttonError);	}
	void OnButtonBuy(){	playEffectSound(buttonBuy);		}
	void OnClock(){		playEffectSound(clock);			}
	void OnYeah(){		playEffectSound(yeah);			}

	/// <summary>
	/// PlayOneShot does not stop clips that are already playing, so both clips sound at the same
	/// time.
	/// </summary>
	void OnLevelUp(){
		playEffectSound(yeah);
		playEffectSound(barComplete);
	}

	void playEffectSound(AudioClip ac){
		// Returning early skips the clip entirely; nothing is queued to play later.
		if (Config.effectsEnabled == false)
			return;

		effects.PlayOneShot(ac);
	}
}

/*
 * Maps GameEventManager events to sound effects and to the ambience track, subscribing in OnEnable
 * and unsubscribing in OnDisable. Every effect goes through playEffectSound, which drops it when
 * effects are disabled in Config. Some sounds wait in coroutines before playing. Attack sounds are
 * scaled against a keeper's maximum HP captured at game start. The islastturn flag links
 * OnLastTurn to OnEndTurn.
 */
using UnityEngine;
using System.Collections;
using AssemblyCSharp;

public class GameSoundManager : MonoBehaviour {

	public AudioClip gamewin;
	public AudioClip gamelost;
	public AudioClip goal;
	public AudioClip halfend;
	public AudioClip lastturn;
	public AudioClip yourturn;
	public AudioClip endturn;
	public AudioClip attack;
	public AudioClip attack2;
	public AudioClip attack3;
	public AudioClip attack4;
	public AudioClip button;
	public AudioClip abucheos;
	public AudioClip unknown;
	public AudioClip pickcard;
	public AudioClip playerfall;
	public AudioClip kickwhoosh;
	public AudioClip boost;
	public AudioClip ready;
	public AudioClip hurryUp;
	public AudioClip cardTap;
	public AudioClip cardSwap;

	public AudioSource effects;
	public AudioSource ambience;
	/// <summary>
	/// Set by OnLastTurn so that the next OnEndTurn plays nothing and then clears the flag.
	/// </summary>
	private bool islastturn = false;
	/// <summary>
	/// maxHp of the Keeper found at game start; it stays 0 until GameStart fires, which makes
	/// attackSound pick attack4 for any positive attack.
	/// </summary>
	private int rivalKeepersDefence = 0;

	void OnEnable()
	{
		GameEventManager.AttackKeeper += OnAttackKeeper;
		GameEventManager.EndTurn += OnEndTurn;
		GameEventManager.LastTurn += OnLastTurn;
		GameEventManager.HalfEnd += OnHalfEnd;
		GameEventManager.GameWin += OnGameWin;
		GameEventManager.GameLost += OnGameLost;
		GameEventManager.Goal += OnGoal;
		GameEventManager.AttackPlayer += OnAttackPlayer;
		GameEventManager.PlayedCard += OnPlayedCard;
		GameEventManager.FinalSeconds += OnFinalSeconds;
		GameEventManager.DamageToPlayer += OnDamageToPlayer;
		GameEventManager.DamageToKeeper += OnDamageToKeeper;
		GameEventManager.GameStart += OnGameStart;
		GameEventManager.GameEnd += OnGameEnd;
		GameEventManager.TurnTimeout += OnTurnTimeout;
		GameEventManager.PopUpBigCard += OnPopUpBigCard;
		GameEventManager.MagicAnimFinished += OnMagicAnimFinished;
		GameEventManager.TokenSpawned += OnTokenSpawned;
		GameEventManager.MulliganStarted += OnMulliganStarted;
		GameEventManager.HurryUp += OnHurryUp;
		GameEventManager.MulliganCardSelected += OnCardSelected;
		GameEventManager.MulliganCardSwap += OnCardSwap;
		GameEventManager.PlayerSkillPlayed += OnPlayerSkillPlayed;
		GameEventManager.CanEndTurn += OnCanEndTurn;
	}

	void OnDisable()
	{
		GameEventManager.AttackKeeper -= OnAttackKeeper;
		GameEventManager.EndTurn -= OnEndTurn;
		GameEventManager.LastTurn -= OnLastTurn;
		GameEventManager.HalfEnd -= OnHalfEnd;
		GameEventManager.GameWin -= OnGameWin;
		GameEventManager.GameLost -= OnGameLost;
		GameEventManager.Goal -= OnGoal;
		GameEventManager.AttackPlayer -= OnAttackPlayer;
		GameEventManager.PlayedCard -= OnPlayedCard;
		GameEventManager.FinalSeconds -= OnFinalSeconds;
		GameEventManager.DamageToPlayer -= OnDamageToPlayer;
		GameEventManager.DamageToKeeper -= OnDamageToKeeper;
		GameEventManager.GameStart -= OnGameStart;
		GameEventManager.GameEnd -= OnGameEnd;
		GameEventManager.TurnTimeout -= OnTurnTimeout;
		GameEventManager.PopUpBigCard -= OnPopUpBigCard;
		GameEventManager.MagicAnimFinished -= OnMagicAnimFinished;
		GameEventManager.TokenSpawned -= OnTokenSpawned;
		GameEventManager.MulliganStarted -= OnMulliganStarted;
		GameEventManager.HurryUp -= OnHurryUp;
		GameEventManager.MulliganCardSelected -= OnCardSelected;
		GameEventManager.MulliganCardSwap -= OnCardSwap;
		GameEventManager.PlayerSkillPlayed -= OnPlayerSkillPlayed;
		GameEventManager.CanEndTurn -= OnCanEndTurn;
	}

	void OnCanEndTurn ()
	{
		playEffectSound (ready);
	}

	void OnPlayerSkillPlayed (Skill skill)
	{
		// The first effect that is a boost, heal or damage decides the sound: boost plays boost,
		// heal plays nothing and damage plays kickwhoosh. A skill with none of these effects stays
		// silent.
		foreach (StateEffectBase sb in skill.effectList) {
			if(sb is AttackBoostEffect){
				playEffectSound (boost);
				return;
			}
			if(sb is HealEffect){
				return;
			}
			if(sb is DamageEffect){
				playEffectSound (kickwhoosh);
				return;
			}
		}
	}

	void OnCardSelected ()
	{
		playEffectSound (cardTap);
	}

	void OnCardSwap ()
	{
		playEffectSound (cardSwap);
	}

	void OnGameStart(int turnPhase)
	{
				// FindObjectOfType returns whichever Keeper it finds first, so the HP used depends
				// on the scene's contents.
				rivalKeepersDefence = FindObjectOfType<Keeper>().maxHp;
	}

	void OnMulliganStarted ()
	{
		StartCoroutine(myUpdateAmbience());
	}

	IEnumerator myUpdateAmbience ()
	{
		// With sound disabled, the ambience never starts.
		if (Config.soundEnabled)
		{
			ambience.Play();
		
			// MoveTowards steps by deltaTime/5, which is 0.2 volume per second, and lands exactly
			// on 0.25, so the loop ends; a fade from silence takes 1.25 seconds.
			while (ambience.volume != 0.25f)
			{
				ambience.volume = Mathf.MoveTowards(ambience.volume,0.25f,Time.deltaTime/5);
				yield return new WaitForEndOfFrame();
			}
		}

		yield return null;
	}

	void OnHurryUp ()
	{
		playEffectSound (hurryUp);
	}

	void OnPopUpBigCard (Card c)
	{
		playEffectSound (pickcard);
	}

	void OnMagicAnimFinished ()
	{
	}

	void OnGameEnd()
	{
		ambience.Stop();
	}

	void OnTurnTimeout ()
	{
		playEffectSound(abucheos);
	}

	void OnDamageToKeeper (Keeper target, int amount)
	{
	}

	void OnDamageToPlayer (PlayerToken target, int amount)
	{
		
	}

	void OnFinalSeconds ()
	{
		playEffectSound (lastturn);
	}

	void OnAttackKeeper (PlayerToken attacker, Keeper keep)
	{
		StartCoroutine (waitforAttackKeeper(attacker));
	}

	IEnumerator waitforAttackKeeper (PlayerToken attacker)
	{
		// Waits 0.4 seconds before the hit sound; the attacker is checked after the wait because
		// it may have been destroyed in the meantime.
		yield return new WaitForSeconds(0.4f);

		if (attacker != null && attacker.actualData != null)
		{
			playEffectSound(attackSound(attacker.actualData.attack));
		}
	}

	void OnAttackPlayer (PlayerToken attacker, PlayerToken defender)
	{
		

		if (attacker != null && attacker.actualData != null)
		{
			playEffectSound(attackSound(attacker.actualData.attack));
		}

	}

	void OnEndTurn (Player playerEndingTurn, int newTurnNumber)
	{
		if (islastturn){
			islastturn = false;
			return;
		}


		// If the ending player is not the first Player that FindObjectOfType returns, endturn
		// plays; if it is that Player, yourturn plays.
		if (playerEndingTurn != FindObjectOfType<Player>())
		{
			playEffectSound(endturn);	
		} 
		else
		{
			playEffectSound(yourturn);
		}

	}

	void OnLastTurn ()
	{
		islastturn = true;
		playEffectSound(lastturn);
	}

	void OnHalfEnd ()
	{
		playEffectSound(halfend);
	}

	void OnGameWin (int homeScore, int rivalScore, int starsWon)
	{
		playEffectSound(gamewin);
	}

	void OnGameLost (int homeScore, int rivalScore, int starsLost)
	{
		playEffectSound(gamelost);
	}

	void OnGoal (Player playerScoring)
	{
		playEffectSound(goal);
	}

	void OnTokenSpawned (PlayerToken token, Vector3 spawnPos)
	{
		StartCoroutine (waitforTokenSpawn());
	}

	IEnumerator waitforTokenSpawn ()
	{
		// The fall sound trails the spawn event by 0.2 seconds.
		yield return new WaitForSeconds(0.2f);

		playEffectSound(playerfall);
	}

	void OnPlayedCard (Card c, Cell cell, PlayerToken target = null, bool isRemote = false)
	{
		if (c is CardMagic)
		{

		}
	}

	

	void playEffectSound(AudioClip ac)
	{
		if (!Config.effectsEnabled){
			return;
		}

		effects.PlayOneShot(ac);
	}


	/// <summary>
	/// Picks a clip from the ratio keeper HP / attack: a ratio of at most 1 gives attack4, up to
	/// 1.5 gives attack3, up to 2.5 gives attack2, and anything above gives attack. Example with 10
	/// HP: attack 10 gives 1.0 and attack4, attack 5 gives 2.0 and attack2, and attack 3 gives 3.33
	/// and attack.
	/// </summary>
	AudioClip attackSound (int attackvalue)
	{
		
		// This guard also keeps the division below from using a zero attack.
		if (attackvalue <= 0){
			
			return attack;
		}

		float rel = (float)rivalKeepersDefence / attackvalue;

		if (rel <= 1f){
			return attack4;
		}

		if (rel <= 1.5f && rel > 1f){
			return attack3;
		}

		if (rel <= 2.5f && rel > 1.5f){
			return attack2;
		}

		return attack;
	}

}

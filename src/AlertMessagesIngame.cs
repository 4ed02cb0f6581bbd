/*
 * Shows a localized in-game alert when an attack is refused for taunt, dizziness or having already
 * attacked. Each alert is driven by a GameEventManager event that is subscribed in OnEnable and
 * removed in OnDisable. Each handler sets the text, enables it and fires the Animator's "animate"
 * trigger. The alert clears after 2.5 seconds, or earlier through AnimationDidEnd.
 */
using UnityEngine;
using System.Collections;

public class AlertMessagesIngame : MonoBehaviour {

	public UnityEngine.UI.Text message;
	private Animator animtr;
	/// <summary>
	/// True from the moment an alert starts until it is cleared; while it is set, the three
	/// handlers drop any new alert.
	/// </summary>
	private bool playing;

	void Start()
	{
		animtr = GetComponent<Animator> ();
	}

	void OnEnable()
	{
		GameEventManager.CantAttackTaunt += OnCantAttackTaunt;
		GameEventManager.CantAttackDizzy += OnCantAttackDizzy;
		GameEventManager.CantAttackAlreadyAttacked += OnCantAttackAlreadyAttacked;
	}
	void OnDisable()
	{
		GameEventManager.CantAttackTaunt -= OnCantAttackTaunt;
		GameEventManager.CantAttackDizzy -= OnCantAttackDizzy;
		GameEventManager.CantAttackAlreadyAttacked -= OnCantAttackAlreadyAttacked;
	}




	void OnCantAttackTaunt ()
	{
		if (!playing) {
			// Enabled before SetTrigger so that the Animator processes the trigger.
			this.animtr.enabled = true;
			message.text = I18NDictionary.Get ("alerts_ingame","cant_attack_taunt","You can't attack this player, you must defeat players with taunt first.");
			message.enabled = true;
			playing = true;
			this.animtr.SetTrigger("animate");
			StartCoroutine(WaitForAnimRoutine());
		}
	}

	void OnCantAttackDizzy ()
	{
		if (!playing) {
			this.animtr.enabled = true;
			message.text = I18NDictionary.Get ("alerts_ingame","cant_attack_dizzy","You just played this player, he will be able to attack next turn.");
			message.enabled = true;
			playing = true;
			this.animtr.SetTrigger("animate");
			StartCoroutine(WaitForAnimRoutine());
		}
	}

	void OnCantAttackAlreadyAttacked ()
	{
		if (!playing) {
			this.animtr.enabled = true;
			message.text = I18NDictionary.Get ("alerts_ingame","cant_attack_already_attacked","This player has already attacked this turn, he will be able to attack next turn.");
			message.enabled = true;
			playing = true;
			this.animtr.SetTrigger("animate");
			StartCoroutine(WaitForAnimRoutine());
		}
	}

	/// <summary>
	/// Ends the alert early by resetting the same two fields that WaitForAnimRoutine resets after
	/// 2.5 seconds.
	/// </summary>
	public void AnimationDidEnd () 
	{	
		message.enabled = false;
		playing = false;
	}

	IEnumerator WaitForAnimRoutine()
	{
		yield return new WaitForSeconds(2.5f);
		message.enabled = false;
		playing = false;
	}
}

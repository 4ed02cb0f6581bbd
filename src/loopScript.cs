/*
 * Repeatedly spawns chosenEffect at this object's position and rotation, keeps each copy for
 * loopTimeLimit seconds, destroys it, then starts again.
 */
using UnityEngine;
using System.Collections;

public class loopScript : MonoBehaviour {

	public float loopTimeLimit = 2f;
	public GameObject chosenEffect;

	// Use this for initialization
	void Start () {
		PlayEffect ();
	}

	public void PlayEffect()
	{
		StartCoroutine ("EffectLoop");

	}

	IEnumerator EffectLoop()
	{
		GameObject effectPlayer = (GameObject)Instantiate (chosenEffect, transform.position, transform.rotation);
		yield return new WaitForSeconds (loopTimeLimit);
		Destroy (effectPlayer);
		PlayEffect ();
	}
}

/*
 * Spinner overlay that destroys itself after Init's timeToLive seconds when that value is
 * positive, or stays until MataSpinner is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIOverlaySpinner : MonoBehaviour {
	public void Start () {
		
	}
	
	public void Init(float timeToLive = 0f){
		if(timeToLive > 0){
			StartCoroutine(DieCorrutine(timeToLive));
		}
	}
	
	IEnumerator DieCorrutine(float timeToLive){
		// WaitForSeconds uses scaled time, so a time scale of 0 stalls it.
		yield return new WaitForSeconds(timeToLive);
		Destroy(this.gameObject);
	}
	
	public void MataSpinner(){
		Destroy(this.gameObject);
	}
}

/*
 * Makes a player token run off the field after a half ends. HalfEnd starts a one second wait, then
 * each frame moves the object sideways and bobs it until it passes the edge or three seconds
 * elapse, when it is destroyed.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimationHalfTime : MonoBehaviour {
	
	private PlayerToken token;
	
	public bool leave;
	
	private float posYini;
	
	private const float jump = 0.75f;
	private const int speed = 30;
	private float timeLeaveStarted;
	private float direction = 5f;

	// Use this for initialization
	void Start () {
		leave = false;
		token = GetComponent<PlayerToken>();
		posYini = transform.position.y;
		
		if(token.owner is UserPlayer){
			// User players run the other way, at -5 per frame.
			direction = direction * -1f;
		}
	}
	
	private void OnEnable()
	{

			GameEventManager.HalfEnd += OnHalfEnd;
	}
	
	private void OnDisable()
	{
			GameEventManager.HalfEnd -= OnHalfEnd;
	}

	// Update is called once per frame
	void Update () {
		
		if(leave)
		{
			LeaveField();
		}
	}
	
	private void OnHalfEnd()
	{
		StartCoroutine(OnTurnHalf());
	}
	
	private IEnumerator OnTurnHalf()
	{
		yield return new WaitForSeconds(1f);
		
		timeLeaveStarted = Time.time;
		
		leave = true;
		
	}
	
	private void LeaveField()
	{
		float jumpInt = Mathf.Sin(Time.time * speed) * jump;
		transform.position = new Vector3(this.transform.position.x+direction, posYini + jumpInt, this.transform.position.z);
		
		// At 5 units per frame from x 0 the 150 limit comes after 30 frames; otherwise the 3
		// second cap ends it.
		if(transform.position.x >= 150 || transform.position.x <= -150 || timeLeaveStarted + 3f < Time.time)
			Destroy(this.gameObject);
		
	}
}

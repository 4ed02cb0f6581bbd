/*
 * Moves a particle effect between two points over 0.3 seconds, tinted by a gradient picked from a
 * color, then stops emission and destroys itself 1.5 seconds later; Init starts the whole
 * sequence.
 */
using UnityEngine;
using System.Collections;

public class ThrowSkillParticle : MonoBehaviour {


	public Vector3 fromPos;
	public Vector3 toPos;
	
	public Gradient green;
	public Gradient orange;
	public Gradient blue;
	private bool lerp = true;
		
	private float timeDuration = 0.3f;
	
	// Use this for initialization
	void Start () {
	}

	public void Init(Vector3 fromPos, Vector3 toPos, Color c)
	{
		this.fromPos = new Vector3(fromPos.x,fromPos.y-10,fromPos.z);
		this.toPos = new Vector3(toPos.x,toPos.y-10,toPos.z);
		lerp = true;
		SetColorGradient(c);
		StartCoroutine(LerpRoutine());
	}
	
	private IEnumerator LerpRoutine()
	{
		float initTime = Time.time;
		float completed = 0;
		float percentCompleted = 0;
		
		while(lerp) {
			
			if(fromPos != toPos) {
				SetPosition(fromPos);
			}
			
			initTime = Time.time;
			completed = 0;
			percentCompleted = 0;
			
			while(Time.time < initTime + timeDuration && lerp) {
				completed = ((initTime + timeDuration) - Time.time);
				// Example: 0.15 s into the 0.3 s move, completed is 0.15 and percentCompleted is
				// 0.5, the midpoint.
				percentCompleted = 1 - (completed / timeDuration);
				
				if(fromPos != toPos) {
					SetPosition(Vector3.Lerp(fromPos, toPos, percentCompleted));
				}else {
					lerp = false;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			// Clearing lerp makes the outer loop run once; equal ends stop the move on its first
			// frame.
			lerp = false;
			
			GetComponent<ParticleSystem>().Stop();

			yield return new WaitForSeconds(1.5f);

			Destroy(this.gameObject);
		}
		
		
	}
	
	private void SetPosition(Vector3 newPos)
	{
		this.transform.position = newPos;
	}
	
	private void SetColorGradient(Color c)
	{
		// Blue is the fallback for any color other than green or red, and red maps to the orange
		// gradient.
		Gradient g = blue;

		if (c == Color.blue)
			g = blue;
		if (c == Color.green)
			g = green;
		if (c == Color.red)
			g = orange;

		var col = GetComponent<ParticleSystem>().colorOverLifetime;
		col.color = g;
	}


}

/*
 * Drives a single on-screen pointer hand that demonstrates a drag. The pointer appears pressed at
 * the start point, slides to the end point and is released, and this cycle repeats until it is
 * stopped. The static methods work through the instance set in Awake, so one pointer must exist in
 * the scene before any sequence calls them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class TutorialPointerHand : MonoBehaviour {
	private bool lerp = false;
	private Vector3 fromPos;
	private Vector3 toPos;
	float timeDuration;

	public Image img;
	public Sprite pressedSprite;
	public Sprite unPressedSprite;

	public static TutorialPointerHand instance;

	private IEnumerator routine;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Both points are lowered so the fingertip lines up with them: by 3 units by default, or by
	/// one eleventh of the pointer's rect height when minusHeight is true. Any running cycle is
	/// stopped and a new one starts from the new start point.
	/// </summary>
	public static void LerpToPosition(Vector3 fromPos, Vector3 toPos, float timeDuration, bool minusHeight=false){
		instance.img.enabled = true;

		if (!minusHeight){
			instance.fromPos = new Vector3 (fromPos.x, fromPos.y - 3, fromPos.z);
			instance.toPos = new Vector3 (toPos.x, toPos.y - 3, toPos.z);
		} else {
			instance.fromPos = new Vector3 (fromPos.x, fromPos.y - instance.GetComponent<RectTransform> ().rect.height / 11, fromPos.z);
			instance.toPos = new Vector3 (toPos.x, toPos.y - instance.GetComponent<RectTransform> ().rect.height / 11, toPos.z);
		}

		instance.timeDuration = timeDuration;
		instance.lerp = true;
		instance.SetPosition (instance.fromPos);
		
		if (instance.routine != null) {
			instance.StopCoroutine (instance.routine);
		}
		instance.routine = instance.LerpRoutine ();
		instance.StartCoroutine (instance.routine);
	}

	public static void Stop(){
		instance.lerp = false;
		instance.img.enabled = false;
		if (instance.routine != null) {
			instance.StopCoroutine (instance.routine);
		}
	}

	/// <summary>
	/// Each cycle is: reset to the start, show unpressed for 0.25 s, then pressed for 0.25 s, then
	/// move over timeDuration, then wait 0.25 s and 0.25 s around the release. With a duration of
	/// 1, 0.25 s into the move gives 0.75 remaining and 25% progress. When the start and end points
	/// are equal, the position is left alone and only the press is shown.
	/// </summary>
	IEnumerator LerpRoutine(){
		float initTime = Time.time;
		float completed = 0;
		float percentCompleted = 0f;

		while (lerp) {
			if(fromPos != toPos) {
				SetPosition (fromPos);
			}
			SetUnpressedSprite ();
			yield return new WaitForSeconds (0.25f);
			SetPressedSprite ();
			yield return new WaitForSeconds (0.25f);

			initTime = Time.time;
			completed = 0;
			percentCompleted = 0f;
			while (Time.time < initTime + timeDuration && lerp) {
				completed = (initTime + timeDuration) - Time.time;
				percentCompleted = 1 - (completed / timeDuration);
				if(fromPos != toPos) {
					SetPosition (Vector3.Lerp (fromPos, toPos, percentCompleted));
				}
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForSeconds(0.25f);
			SetUnpressedSprite();
			yield return new WaitForSeconds(0.25f);
		}
	}

	private void SetPosition(Vector3 newPos){
		transform.position = newPos;
	}

	private void SetPressedSprite(){
		img.sprite = pressedSprite;
	}

	private void SetUnpressedSprite(){
		img.sprite = unPressedSprite;
	}
}

using UnityEngine;

/// <summary>
/// Local notifications of the match boxes' unlocks. They are a device feature, so here clearing
/// them is only logged.
/// </summary>
public class PushNotificationsManager : MonoBehaviour {

	/// <summary>
	/// Clears the scheduled notifications of the match boxes, before BoxesManager rebuilds them.
	/// </summary>
	public void ClearMatchBoxPush() {
		Debug.Log("PushNotificationsManager: match box notifications cleared");
	}
}

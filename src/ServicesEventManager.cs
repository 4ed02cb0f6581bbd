/*
 * Publishes two static events around service requests, and each raiser forwards one string to all
 * subscribers when at least one is attached.
 */
using UnityEngine;

public class ServicesEventManager : MonoBehaviour {

	public delegate void ServiceRequestStartedHandler(string response);
    public static event ServiceRequestStartedHandler ServiceRequestDidStart;
	/// <summary>
	/// The delegate's parameter is named response, but here it carries the request string.
	/// </summary>
	public static void ServiceRequestDidStartEvent (string request) {
        if (ServiceRequestDidStart != null) {
			ServiceRequestDidStart (request);
		}
    }
	/// <summary>
	/// Start and finish share one delegate type, so a single handler method can subscribe to both.
	/// </summary>
	public static event ServiceRequestStartedHandler ServiceRequestDidFinish;
	public static void ServiceRequestDidFinishEvent (string response) {
        if (ServiceRequestDidFinish != null) {
			ServiceRequestDidFinish (response);
		}
    }

}

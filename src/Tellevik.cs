/*
 * Wraps an Android Java analytics SDK in one MonoBehaviour that survives scene loads. Awake
 * publishes the instance statically. Init gets the Java singleton, starts its session with Unity's
 * current activity, and sets a campaign on a second Java singleton. The static TrackAction and
 * TrackPurchase forward to that Java object, and Unity's focus and pause callbacks relay resume
 * and pause to it. Init must run before any tracking call, because tracking uses the Java
 * reference without a null check.
 */
using UnityEngine;
using SimpleJSON;

public class Tellevik : MonoBehaviour {

    /// <summary>
    /// Set by the latest Awake, and the static methods dereference it, so a Tellevik must exist in
    /// the scene.
    /// </summary>
    public static Tellevik instance = null;
	private bool bDebugMode;
	/// <summary>
	/// Java singleton from getInstance; it stays null until Init, which is why OnPause and OnResume
	/// check it.
	/// </summary>
	private AndroidJavaObject m_clsWappier;
	void Awake()
	{		
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	public void Init(bool bDebugMode)
	{
		this.bDebugMode = bDebugMode;
		// The using blocks dispose only the class and activity handles, not the instance kept in
		// m_clsWappier.
		using (AndroidJavaClass clsWappier = new AndroidJavaClass("sdk.wappier.com.Wappier")) {
			m_clsWappier = clsWappier.CallStatic<AndroidJavaObject>("getInstance");
			using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
					/* Invoke 'startSession' Method */
					m_clsWappier.Call ("startSession", currentActivity);							
				}
			}
		}

		using (AndroidJavaClass _tellevikClass = new AndroidJavaClass("net.mbc.wizzosdk.Tellevik")) {
			AndroidJavaObject _tellevikInstance = _tellevikClass.CallStatic<AndroidJavaObject>("getInstance");
			_tellevikInstance.Call("setCampaign","tellevik");
		}
	}
	/// <summary>
	/// Each member's ToString name is the string sent to the SDK, so renaming a member changes the
	/// tracked value; the same holds for PURCHASETYPE.
	/// </summary>
	public enum ACTION
	{
		DIVISION_UP_8,
		DIVISION_UP_7,
		DIVISION_UP_6,
		DIVISION_UP_5,
		DIVISION_UP_4,
		DIVISION_UP_3,
		DIVISION_UP_2,
		DIVISION_UP_1,
		HIGHSCORE,
		TUTORIAL_COMPLETED,
		JOINED_EVENT
	}
	public enum PURCHASETYPE
	{
		CURRENCY,
		PREMIUM_CURRENCY,
		EXTRA_CONTENT,
		COSMETIC_ITEMS,
		UPGRADE_ITEMS,
		REMOVE_ADS,
		ITEM_BUNDLES
	}
	public static void TrackAction(ACTION action)
	{
		instance._trackAction (action);
	}
	void _trackAction (ACTION action)
	{
		
		m_clsWappier.Call ("trackAction", action.ToString());
		if (bDebugMode)
			Debug.Log("Wappier Wrapper: TrackAction" + action);
	}
    public static void CallOnPause()
    {
        instance.OnPause();
    }
    public static void TrackPurchase(double dRevenue, string sCurrencyCode,string orderId,string SKU,string purchase_token, PURCHASETYPE purchaseType)
	{
		instance._trackPurchase (dRevenue,sCurrencyCode,orderId,SKU,purchase_token,purchaseType);
	}
	void _trackPurchase (double dRevenue, string sCurrencyCode,string orderId,string SKU,string purchase_token, PURCHASETYPE purchaseType)
	{
		Debug.Log("Wappier Wrapper: Track purchase "+dRevenue+":"+sCurrencyCode+":"+orderId+":"+SKU+":"+"***"+":"+purchaseType.ToString());
		if (bDebugMode)
			Debug.Log("Wappier Wrapper: Track purchase "+dRevenue+":"+sCurrencyCode+":"+orderId+":"+SKU+":"+"***"+":"+purchaseType.ToString());
		// Arguments reach the Java method in this order, with the purchase type passed as its enum
		// name.
		m_clsWappier.Call("trackPurchase",dRevenue,sCurrencyCode,orderId,SKU,purchase_token,purchaseType.ToString());
	}
	public void OnPause()
	{
		if (m_clsWappier != null)
			m_clsWappier.Call ("onPause");
	}
	public void OnResume()
	{
		if (m_clsWappier != null)
			m_clsWappier.Call ("onResume");
	}
	/// <summary>
	/// Only gaining focus triggers a resume; losing focus is left to OnApplicationPause.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{

		if (focusStatus)
			OnResume ();
	}
	/// <summary>
	/// Only pausing is relayed here; coming back is handled by the focus callback.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{

		if (pauseStatus)
			OnPause ();
	}
}

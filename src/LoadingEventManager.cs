/*
 * Holds static events that mark steps of loading. A caller raises one through its matching
 * ...Event method, which runs every subscribed handler and does nothing when none is attached.
 * Because the events are static, subscribers attach without an instance of this component.
 */
using UnityEngine;

public class LoadingEventManager : MonoBehaviour {

    public delegate void GetDataDidFinishHandler(bool hasUser);
    public static event GetDataDidFinishHandler GetDataDidFinish;
    /// <summary>
    /// hasUser is handed unchanged to each listener.
    /// </summary>
    public static void GetDataDidFinishEvent (bool hasUser) {
        if (GetDataDidFinish != null) {
			GetDataDidFinish (hasUser);
		}
    }

    public delegate void RegisterDidFinishHandler();
    public static event RegisterDidFinishHandler RegisterDidFinish;
    public static void RegisterDidFinishEvent () {
        if (RegisterDidFinish != null) {
			RegisterDidFinish ();
		}
    }

    /// <summary>
    /// This event and ImageLoadingDidFinish reuse the parameterless RegisterDidFinishHandler
    /// delegate instead of declaring their own.
    /// </summary>
    public static event RegisterDidFinishHandler FacebookLoginDidFinish;

    public static void FacebookLoginDidFinishEvent () {
        if (FacebookLoginDidFinish != null) {
			FacebookLoginDidFinish ();
		}
    }

    public static event RegisterDidFinishHandler ImageLoadingDidFinish;

    public static void ImageLoadingDidFinishEvent () {
        if (ImageLoadingDidFinish != null) {
            ImageLoadingDidFinish ();
        }
    }

}

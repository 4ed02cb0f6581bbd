/*
 * Base popup component: title and message texts, an optional callback, and a static flag for an
 * open overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIOverlayPRINOTRA : MonoBehaviour {
    public TextMeshProUGUI title;
    public TextMeshProUGUI message;
    public Button btnAccept;
    public delegate void Object();
    public System.Action CallBackFunction;

    /// <summary>
    /// Shared by every overlay. Start sets it, and Close or Cancel on any one overlay clears it,
    /// even if another is still open.
    /// </summary>
    public static bool overlayActivado = false;
    public void Start () {
        overlayActivado = true;
	}

	/// <summary>
	/// Runs the callback before destroying the object; Cancel skips the callback.
	/// </summary>
	public void Close(){

        if( CallBackFunction != null){
            CallBackFunction();
        }
        overlayActivado = false;
        Destroy(this.gameObject);
	}



    public void SetTitle(string tit){
        title.text = tit;
    }

    public void SetMessage(string msg){
        message.text = msg;
    }

    public void SetCallBack(System.Action newCallback){
			CallBackFunction = newCallback;
    }

	public void Cancel()
	{
		overlayActivado = false;
        Destroy(this.gameObject);
	}
}

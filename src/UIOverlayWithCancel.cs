using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Like UIOverlayPRINOTRA but for legacy Text fields, with a cancel button. It doesn't touch
/// overlayActivado.
/// </summary>
public class UIOverlayWithCancel : MonoBehaviour {
    public Text title;
    public Text message;
    public Button btnAccept;
    public Button btnCancel;
    public delegate void Object();
    public System.Action CallBackFunction;

    public void Start () {
		
	}

	public void Close(){

        // Only Close runs the callback. cancelAction destroys without it.
        if( CallBackFunction != null){
            CallBackFunction();
        }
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

    public void  cancelAction(){
        Destroy(this.gameObject);
    }
}

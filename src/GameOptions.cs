/*
 * Handles the in-match options panel. Escape toggles it once the match has started, and a mute
 * button flips the global AudioListener volume between 0 and 1 with a matching localized label.
 * Surrender forwards to GameManager while the game is still running, then toggles the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOptions : MonoBehaviour {
    public GameObject options;
	public Text silenceText;
	private bool silence;
	private GameManager gm;
	// Use this for initialization
	void Start () {
		silence = false;
        options.GetComponent<RectTransform>().SetAsLastSibling();
        silenceText.GetComponent<I18N>().key = "button_volume_on";
		gm = FindObjectOfType <GameManager> ();
	}
	
	public void ShowOptions() {
        // After the game has ended the panel can only be closed, not opened.
        if (!options.activeSelf && !gm.gameEnded) {
            options.SetActive (true);
		} else {
			options.SetActive (false);
		}
	}
	public void SilenceGame() {
		if (!silence) {
            AudioListener.volume = 0f;
            silenceText.GetComponent<I18N>().setKey("button_volume_off");
			silence = true;
		} else {
            AudioListener.volume = 1f;
            silenceText.GetComponent<I18N>().setKey("button_volume_on");
			silence = false;
		}
	}

    public void Surrender()
    {
		if (!gm.gameEnded) {
			FindObjectOfType<GameManager>().Surrender();
		}
        ShowOptions();
    }


    //Escape cuando realmente empieza una partida
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && FindObjectOfType<GameManager>().gameStarted)
        {
            ShowOptions();//Menu
        }
    }
    

}

/*
 * Holds a tutorial turn banner and a component that forces the screen resolution. The banner
 * reacts only to turns passed from a RemotePlayer, shows a your-turn or a last-turn message based
 * on the user's remaining turns, and ignores the first OnTurnStart call.
 */
using UnityEngine;

public class TutorialTurnChange : TurnChange {

    bool firstTurn = false;

    protected override void OnUserTurn(Player remote, int turnNum)
    {
        if (remote is RemotePlayer)
        {

            if (gm.userTurnsLeft > 1)
            {
                ShowYourTurn(turnNum);
            }
            else if (gm.userTurnsLeft == 1)
            {
                ShowLastTurn();
            }


            go.SetActive(true);
        }
    }

    protected override void OnTurnStart(int turnPhase)
    {
        if (!firstTurn)
        {
            firstTurn = true;
            return;
        }

        if (turnPhase == 1)
        {
            go.SetActive(true);
            ShowYourTurn(gm.turn);
            first = true;
        }
        else
        {
            first = false;
        }
    }
}

public class CameraResolutionChange : MonoBehaviour {

    // Use this for initialization
    void Start () {
        float width = Screen.width;
        float height = Screen.height;

        // Width and height are read before the change, so the camera keeps the screen's earlier
        // aspect ratio.
        Screen.SetResolution(1280, 720, true);

        Camera.main.aspect = width / height;
    }
	

}

using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Shows the "your turn N" banner when the turn passes to the user, and the "last turn" banner on
/// the user's last turn of a half. N counts the user's turns in the half, e.g. with 7 turns and 5
/// left it is 3. The banner root must not be this object, since hiding it would stop the listening.
/// </summary>
public class TurnChange : MonoBehaviour {

    // Root of the banner, shown for bannerTime seconds
    public GameObject go;

    // Label of the banner
    public TextMeshProUGUI turnText;

    protected GameManager gm;

    // True when the user starts the current half (GameStart with turnPhase 1)
    protected bool first;

    // Seconds the banner stays up
    private const float bannerTime = 1.5f;

    private IEnumerator hideRoutine;

    protected virtual void OnEnable()
    {
        GameEventManager.EndTurn += new GameEventManager.EndTurnEventHandler(OnEndTurn);
        GameEventManager.GameStart += new GameEventManager.GameStartEventHandler(OnGameStart);
    }

    protected virtual void OnDisable()
    {
        GameEventManager.EndTurn -= new GameEventManager.EndTurnEventHandler(OnEndTurn);
        GameEventManager.GameStart -= new GameEventManager.GameStartEventHandler(OnGameStart);
    }

    void Start()
    {
        FindGameManager();
    }

    void FindGameManager()
    {
        if (gm == null)
        {
            gm = FindObjectOfType<GameManager>();
        }
    }

    void OnEndTurn(Player playerEndingTurn, int turnNum)
    {
        FindGameManager();
        OnUserTurn(playerEndingTurn, turnNum);
    }

    void OnGameStart(int turnPhase)
    {
        FindGameManager();
        OnTurnStart(turnPhase);
    }

    /// <summary>
    /// The turn of playerEndingTurn has ended; when it was the rival's, the user's turn begins.
    /// </summary>
    protected virtual void OnUserTurn(Player playerEndingTurn, int turnNum)
    {
        if (playerEndingTurn is RemotePlayer)
        {
            ShowUserTurn();
        }
    }

    /// <summary>
    /// A half starts; turnPhase 1 means the user plays first.
    /// </summary>
    protected virtual void OnTurnStart(int turnPhase)
    {
        first = turnPhase == 1;
        if (first)
        {
            ShowUserTurn();
        }
    }

    // With more than one turn left the banner shows the turn number, with one the last-turn
    // banner, and with none (the half or match is over) nothing.
    void ShowUserTurn()
    {
        if (gm == null)
        {
            return;
        }

        if (gm.userTurnsLeft > 1)
        {
            ShowYourTurn(gm.maxTurns - gm.userTurnsLeft + 1);
        }
        else if (gm.userTurnsLeft == 1)
        {
            ShowLastTurn();
        }
    }

    protected void ShowYourTurn(int turn)
    {
        SetBanner(I18NDictionary.Get("info", "your_turn", "Your turn") + " " + turn);
    }

    /// <summary>
    /// Shows the last-turn banner and raises LastTurn, on which the last-turn sound plays.
    /// </summary>
    protected void ShowLastTurn()
    {
        SetBanner(I18NDictionary.Get("info", "last_turn", "Last turn"));
        GameEventManager.LastTurnEvent();
    }

    void SetBanner(string text)
    {
        if (turnText != null)
        {
            turnText.text = text.ToUpper();
        }

        if (go != null)
        {
            go.SetActive(true);
            if (hideRoutine != null)
            {
                StopCoroutine(hideRoutine);
            }
            hideRoutine = HideBanner();
            StartCoroutine(hideRoutine);
        }
    }

    IEnumerator HideBanner()
    {
        yield return new WaitForSeconds(bannerTime);
        go.SetActive(false);
        hideRoutine = null;
    }
}

/*
 * Drives the end-turn button. It listens to game events and swaps the button between its
 * rival-turn and end-turn states when the turn changes. It marks the button ready, with glow,
 * ready sprite and ready outline colour, once the local player has no board move or playable card
 * left. Card plays and attacks run that check 0.05 s later, and skill triggers wait a further 0.2
 * s first. The check uses the board, hand and GameManager found in Start. OnEnable and OnDisable
 * add and remove the same handlers, so a disabled button reacts to no event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AssemblyCSharp;

public class EndTurnButton : MonoBehaviour {
    public Button endTurnButton;
    public GameObject readySprite;
    public GameObject readyGlow;

    protected BoardManager board;
    protected HandManager hand;
    protected GameManager gm;

    public Color readyColor;
    public Color normalColor;
    public Color rivalTurnColor;

    public Shadow shadow;
    public Outline outline;

    protected virtual void OnEnable()
    {
        GameEventManager.PlayedCard += new GameEventManager.PlayCardEventHandler(OnPlayedCard);
        GameEventManager.AttackPlayer += new GameEventManager.AttackPlayerEventHandler(OnAttackPlayer);
        GameEventManager.AttackKeeper += new GameEventManager.AttackKeeperEventHandler(OnAttackKeeper);
        GameEventManager.CardSkillTriggered += new GameEventManager.CardSkillTriggeredHandler(OnSkillPlayed);
        GameEventManager.EndTurn += new GameEventManager.EndTurnEventHandler(OnTurnChanged);
        GameEventManager.GameStart += new GameEventManager.GameStartEventHandler(OnGameStart);
        GameEventManager.HalfEnd += new GameEventManager.HalfEndEventHandler(OnHalfEnd);
    }

    protected virtual void OnDisable()
    {
        GameEventManager.PlayedCard -= new GameEventManager.PlayCardEventHandler(OnPlayedCard);
        GameEventManager.AttackPlayer -= new GameEventManager.AttackPlayerEventHandler(OnAttackPlayer);
        GameEventManager.AttackKeeper -= new GameEventManager.AttackKeeperEventHandler(OnAttackKeeper);
        GameEventManager.CardSkillTriggered -= new GameEventManager.CardSkillTriggeredHandler(OnSkillPlayed);
        GameEventManager.EndTurn -= new GameEventManager.EndTurnEventHandler(OnTurnChanged);
        GameEventManager.GameStart -= new GameEventManager.GameStartEventHandler(OnGameStart);
        GameEventManager.HalfEnd -= new GameEventManager.HalfEndEventHandler(OnHalfEnd);
    }

    void Start()
    {
        board = FindObjectOfType<BoardManager>();
        hand = FindObjectOfType<HandManager>();
        gm = FindObjectOfType<GameManager>();
    }

    public virtual void CheckSetEndTurnButtonAsReady()
    {
        StartCoroutine(CheckButtonReadyRoutine());
    }

    IEnumerator CheckButtonReadyRoutine()
    {
        yield return new WaitForSeconds(0.05f);
        // All three conditions must hold. When any one fails the button is left as it is, so the
        // ready visuals are only cleared by ChangeButton.
        if (!board.CanMakeAMove() && !hand.CanPlayCard() && gm.IsPlayerTurn(gm.userPlayer))
        {
            GameEventManager.CanEndTurnEvent();
            readySprite.SetActive(true);
            readyGlow.SetActive(true);
            ChangeOutlineColor(readyColor);
        }
    }

    /// <summary>
    /// p is treated as the player not on turn. A UserPlayer argument disables the button with the
    /// rival-turn label. Any other player enables it with the end-turn label and queues a readiness
    /// check. The ready sprite and glow are cleared first in both cases.
    /// </summary>
    public void ChangeButton(Player p)
    {
        Button btn = endTurnButton.GetComponent<Button>();
        readySprite.SetActive(false);
        readyGlow.SetActive(false);
        if (p is UserPlayer)
        {
            btn.interactable = false;
            btn.GetComponentInChildren<I18N>().setKey("button_rivalturn");
            ChangeOutlineColor(rivalTurnColor);
        }
        else
        {
            btn.interactable = true;
            btn.GetComponentInChildren<I18N>().setKey("button_endturn");
            ChangeOutlineColor(normalColor);
            CheckSetEndTurnButtonAsReady();
        }
    }

    #region Event Listeners
    /// <summary>
    /// A half end resets the button the same way a game start does; OnGameStart does not read the 0
    /// it is given.
    /// </summary>
    protected void OnHalfEnd()
    {
        OnGameStart(0);
    }

    protected void OnSkillPlayed(StateEffectBase skill, Vector3 pos)
    {
        // Skill effects add 0.2 s on top of the 0.05 s readiness delay.
        StartCoroutine(CheckButtonRoutine());
    }

    protected void OnPlayedCard(Card c, Cell cell, PlayerToken t = null, bool isRemote = false)
    {
        CheckSetEndTurnButtonAsReady();
    }

    protected void OnAttackKeeper(PlayerToken at, Keeper k)
    {
        CheckSetEndTurnButtonAsReady();
    }
    protected void OnAttackPlayer(PlayerToken at, PlayerToken df)
    {
        CheckSetEndTurnButtonAsReady();
    }

    protected void OnTurnChanged(Player p, int turn = 0)
    {
        ChangeButton(p);
    }
    #endregion

    IEnumerator CheckButtonRoutine()
    {
        yield return new WaitForSeconds(0.2f);
        CheckSetEndTurnButtonAsReady();
    }

    protected void OnGameStart(int turnPhase)
    {
        GameManager gm = FindObjectOfType<GameManager>();
        Player p = null;
        // Passes the player who is not on turn, matching ChangeButton's convention. If it is the
        // remote player's turn, the user player is passed and the button shows the rival-turn
        // state.
        if (!gm.IsPlayerTurn(gm.userPlayer))
        {
            p = gm.userPlayer;
        }
        else
        {
            p = gm.remotePlayer;
        }
        ChangeButton(p);
    }

    protected void ChangeOutlineColor(Color col)
    {
        outline.effectColor = col;
        shadow.effectColor = col;
    }

    public void SetEnabled(bool enabled)
    {
        endTurnButton.enabled = enabled;
    }
}
